namespace PPE.Utils
{
    /// <summary>
    /// Estado de una transacción: un estado de éxito y uno de error, con los nombres que usan los llamadores.
    /// </summary>
    public enum TransactionState
    {
        Error = 0,
        Ok = 1,
        OK = Ok, Good = Ok, Success = Ok, SUCCESS = Ok, Satisfactory = Ok, Completed = Ok, COMPLETE = Ok, Commited = Ok,
        ERROR = Error, Bad = Error, Failed = Error, ErrorGeneral = Error, Illegal = Error, DENIED = Error, Unsatisfactory = Error
    }

    /// <summary>
    /// Resultado de una operación de la capa de negocio.
    /// </summary>
    public class Transaction
    {
        public TransactionState State { get; set; } = TransactionState.Error;
        public string Message { get; set; }
        public dynamic Result { get; set; }
        public long RecordsTotal { get; set; }
    }
}

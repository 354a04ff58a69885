using System.Collections.Generic;

namespace PPE.Utils
{
    /// <summary>
    /// Petición del protocolo server-side de DataTables.
    /// </summary>
    public class RequestDT
    {
        public int draw { get; set; }
        public int start { get; set; }
        public int length { get; set; } = 10;
        public SearchDT search { get; set; } = new SearchDT();
    }

    public class SearchDT
    {
        public string value { get; set; }
    }

    /// <summary>
    /// Respuesta del protocolo server-side de DataTables.
    /// </summary>
    public class ResponseDT
    {
        public int draw { get; set; }
        public long recordsTotal { get; set; }
        public long recordsFiltered => recordsTotal;
        public dynamic data { get; set; } = new object[0];
        public string error { get; set; }
        public string message { get; set; }
        public bool state { get; set; }
    }

    /// <summary>
    /// Respuesta JSON de los formularios.
    /// </summary>
    public class ResponseP
    {
        public bool state { get; set; }
        public string message { get; set; }
        public dynamic data { get; set; }

        /// <summary>La respuesta de un formulario: el mensaje de lo guardado, o el de un formulario mal diligenciado (sin guardar).</summary>
        public static ResponseP Guardar(bool valido, System.Func<Transaction> guardar)
        {
            if (!valido)
                return new ResponseP { message = "Debes diligenciar el formulario correctamente." };
            var transaction = guardar();
            return new ResponseP { state = transaction.State == TransactionState.Ok, message = transaction.Message };
        }
    }

    /// <summary>
    /// Nodo del árbol de Gijgo (permisos).
    /// </summary>
    public class RequestGijgo
    {
        public long id { get; set; }
        public string text { get; set; }
        public bool @checked { get; set; }
        public List<RequestGijgo> children { get; set; } = new List<RequestGijgo>();
    }

    /// <summary>
    /// Rango de fechas que pide el calendario (FullCalendar: start y end, yyyy-MM-dd).
    /// </summary>
    public class RequestFC
    {
        public string start { get; set; }
        public string end { get; set; }
    }

    /// <summary>
    /// Respuesta al calendario: sus eventos.
    /// </summary>
    public class ResponseFC
    {
        public dynamic events { get; set; }
    }

    /// <summary>
    /// Serie de una gráfica de torta (CanvasJS).
    /// </summary>
    public class ResponseCanvasPie
    {
        public string type { get; set; }
        public dynamic dataPoints { get; set; }
        public bool showInLegend { get; set; }
        public string toolTipContent { get; set; }
        public string legendText { get; set; }
    }

    /// <summary>
    /// Serie de una gráfica de barras (CanvasJS).
    /// </summary>
    public class ResponseCanvasBarras
    {
        public string type { get; set; }
        public dynamic dataPoints { get; set; }
    }
}

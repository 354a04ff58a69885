using System;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Helpers
{
    /// <summary>
    /// Atributo de validación de una propiedad que se verifica si es tipo Fecha
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class FechaAttribute : System.ComponentModel.DataAnnotations.DataTypeAttribute
    {
        /// <summary>
        /// Exact parse format, defaulting to day/month/four-digit year.
        /// </summary>
        string _formatoFecha;

        /// <summary>
        /// Constructor de atributo para detectar una fecha valida
        /// </summary>
        public FechaAttribute(string formatoFecha = "dd/MM/yyyy") : base(DataType.Text)
        {
            _formatoFecha = formatoFecha;
        }

        public override string FormatErrorMessage(string name)
        {
            // The default message is stored only when none was configured; {0} receives the
            // field's display name.
            if (ErrorMessage == null && ErrorMessageResourceName == null)
            {
                ErrorMessage = "El campo {0} no es una fecha valida";
            }
            return base.FormatErrorMessage(name);
        }

        /// <summary>
        /// Valida el valor de la propiedad a verificar 
        /// </summary>
        public override bool IsValid(object value)
        {
            // Null counts as valid, so a missing value needs [Required] to be rejected.
            if (value == null)
                return true;

            DateTime fecha;
            // The text must match the format exactly under the invariant culture: "05/03/2024"
            // passes, "5/3/2024" fails.
            if (DateTime.TryParseExact(value.ToString(), _formatoFecha, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out fecha))
                return true;
            else
                return false;
        }
    }

    /// <summary>
    /// Atributo de validación de una propiedad que se verifica si es tipo Hora
    /// </summary>
    [AttributeUsage(AttributeTargets.Property, AllowMultiple = false)]
    public class HoraAttribute : System.ComponentModel.DataAnnotations.DataTypeAttribute
    {
        string _formatoHora;

        /// <summary>
        /// Constructor de atributo para detectar una hora valida
        /// </summary>
        public HoraAttribute(string formatoFecha = "h : mm tt") : base(DataType.Text)
        {
            _formatoHora = formatoFecha;
        }

        public override string FormatErrorMessage(string name)
        {
            if (ErrorMessage == null && ErrorMessageResourceName == null)
            {
                ErrorMessage = "El campo {0} no es una hora valida";
            }
            return base.FormatErrorMessage(name);
        }

        /// <summary>
        /// Valida el valor de la propiedad a verificar 
        /// </summary>
        public override bool IsValid(object value)
        {
            if (value == null)
                return true;

            DateTime hora;
            // Spaces around the colon are part of the format and AM/PM uses invariant designators,
            // so "3 : 05 PM" passes.
            if (DateTime.TryParseExact(value.ToString(), _formatoHora, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.None, out hora))
                return true;
            else
                return false;
        }
    }

}

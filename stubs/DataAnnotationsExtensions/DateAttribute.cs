// Replacement for the DataAnnotationsExtensions package (not served by NuGet here): only the attributes the code uses.
using System;
using System.ComponentModel.DataAnnotations;

namespace DataAnnotationsExtensions
{
    /// <summary>
    /// The value must be a date (a DateTime, or text that parses as one).
    /// </summary>
    public class DateAttribute : DataTypeAttribute
    {
        public DateAttribute() : base(DataType.Date)
        {
            ErrorMessage = "El campo {0} debe ser una fecha válida.";
        }

        public override bool IsValid(object value) =>
            value == null || value is DateTime || DateTime.TryParse(Convert.ToString(value), out _);
    }
}

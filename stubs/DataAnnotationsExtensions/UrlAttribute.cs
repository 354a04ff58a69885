// Replacement for the DataAnnotationsExtensions package (not served by any registry): only the members the
// view models use. Url validates an absolute http/https/ftp address; RequireProtocol demands the scheme.
using System;
using System.ComponentModel.DataAnnotations;

namespace DataAnnotationsExtensions
{
    public enum UrlOptions
    {
        RequireProtocol,
        OptionalProtocol,
        DisallowProtocol
    }

    [AttributeUsage(AttributeTargets.Property | AttributeTargets.Field | AttributeTargets.Parameter)]
    public class UrlAttribute : DataTypeAttribute
    {
        private readonly UrlOptions _opciones;

        public UrlAttribute(UrlOptions opciones = UrlOptions.RequireProtocol) : base(DataType.Url)
        {
            _opciones = opciones;
            ErrorMessage = "El campo {0} no es una dirección web válida.";
        }

        public override bool IsValid(object value)
        {
            var texto = value as string;
            if (string.IsNullOrEmpty(texto)) return true;
            var conEsquema = texto.StartsWith("http://", StringComparison.OrdinalIgnoreCase) || texto.StartsWith("https://", StringComparison.OrdinalIgnoreCase)
                || texto.StartsWith("ftp://", StringComparison.OrdinalIgnoreCase);
            if (_opciones == UrlOptions.RequireProtocol && !conEsquema || _opciones == UrlOptions.DisallowProtocol && conEsquema) return false;
            return Uri.TryCreate(conEsquema ? texto : "http://" + texto, UriKind.Absolute, out var uri) && uri.Host.Contains(".");
        }
    }
}

namespace SelraVia.Helpers
{
    /// <summary>
    /// Resultado de un formulario que se vuelve a mostrar (ViewBag.EstadoProceso): -1 sin enviar.
    /// </summary>
    public enum EstadoProceso
    {
        Exitoso = 1,
        Advertencia = 2
    }
}

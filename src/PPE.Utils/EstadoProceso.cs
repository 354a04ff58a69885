namespace PPE.Utils
{
    /// <summary>
    /// Resultado de un formulario que se envía sin AJAX (ViewBag.EstadoProceso); -1 es "aún no enviado".
    /// </summary>
    public enum EstadoProceso
    {
        SinGuardar = 0,
        Guardado = 1,
        Advertencia = 2,
        Exitoso = 3
    }
}

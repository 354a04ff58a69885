using PPE.Utils;

namespace BL.Gestion
{
    /// <summary>
    /// Directorio del personal de las empresas: empleados con su cargo, unidad de negocio, área y datos de contacto.
    /// </summary>
    public class EmpresaDirectorioBl : BaseBl
    {
        public EmpresaDirectorioBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT e.Id AS EmpleadoId, e.EmpresaId, concat_ws(' ', p.PrimerNombre, p.SegundoNombre, p.PrimerApellido, p.SegundoApellido) AS Nombre, " +
                "em.NombreComercial AS Empresa, c.Nombre AS Cargo, e.CorreoInstitucional AS CorreoEmpresarial, p.Celulares AS Celular, e.Extension, " +
                "u.Nombre AS UnidadNegocio, a.Nombre AS Area, CASE WHEN e.Estado THEN 'Activo' ELSE 'Desactivo' END AS Estado " +
                "FROM Empleado e JOIN Persona p ON p.Id = e.PersonaId JOIN Empresa em ON em.Id = e.EmpresaId JOIN Cargo c ON c.Id = e.CargoId " +
                "JOIN UnidadNegocio u ON u.Id = e.UnidadNegocioId JOIN Area a ON a.Id = e.AreaId");
    }
}

/*
 * Thin wrapper over AsignacionDepartamentoBl. The constructor names the UsuarioResponsable table
 * and supplies the success and duplicate texts, and Crear and Editar just unpack their view models
 * into the base methods.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Departamentos de tráfico de los que cada usuario es responsable.
    /// </summary>
    public class UsuarioResponsableBl : AsignacionDepartamentoBl
    {
        public UsuarioResponsableBl(SesionModel sesion = null)
            : base(sesion, "UsuarioResponsable", "Responsable asignado correctamente.", "El usuario ya es responsable de alguno de los departamentos.") { }

        public Transaction Crear(CrearUsuarioResponsableViewModel model) => Crear(model.UsuarioId, model.DepartamentosTrafico);

        public Transaction Editar(EditarUsuarioResponsableViewModel model) => Editar(model.Id, model.Estado);
    }
}

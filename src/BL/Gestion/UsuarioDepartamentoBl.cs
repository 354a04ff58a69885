/*
 * Thin wrapper over AsignacionDepartamentoBl. The constructor names the UsuarioDepartamento table
 * and supplies the success and duplicate texts, and Crear and Editar just unpack their view models
 * into the base methods.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;

namespace BL.Gestion
{
    /// <summary>
    /// Departamentos de tráfico a los que pertenece cada usuario.
    /// </summary>
    public class UsuarioDepartamentoBl : AsignacionDepartamentoBl
    {
        public UsuarioDepartamentoBl(SesionModel sesion = null)
            : base(sesion, "UsuarioDepartamento", "Departamentos asignados correctamente.", "El usuario ya pertenece a alguno de los departamentos.") { }

        public Transaction Crear(CrearUsuarioDepartamentoViewModel model) => Crear(model.UsuarioId, model.DepartamentosTrafico);

        public Transaction Editar(EditarUsuarioDepartamentoViewModel model) => Editar(model.Id, model.Estado);
    }
}

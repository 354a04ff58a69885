/*
 * Composes the employee edit form from the same section models used for creation, and adds
 * EmpleadoId and PersonaId to identify the record. The parameterless constructor creates every
 * section except Hijos, which stays null. The other constructor stores the given sections and
 * EmpleadoId as they are, and it leaves EmpresaId and PersonaId at 0.
 */
namespace SelraVia.Areas.Gestion.Models
{
    public class EditarEmpleadoViewModel
    {
        public long EmpresaId { set; get; }

        public long EmpleadoId { set; get; }
        /// <summary>
        /// Separate from EmpleadoId. Neither constructor sets it, so it stays 0 unless it is
        /// assigned or bound from the form.
        /// </summary>
        public long PersonaId { set; get; }

        // Datos básicos
        public CrearEmpleadoDatosBasicosViewModel DatosBasicos { set; get; }

        public CrearEmpleadoContactoEmergenciaViewModel ContactoEmergencia { set; get; }

        public CrearEmpleadoConyugueViewModel Conyugue { set; get; }

        public CrearEmpleadoHijosViewModel Hijos { set; get; }

        public CrearEmpleadoSeguridadSocialViewModel SeguridadSocial { set; get; }

        public CrearEmpleadoInfoLaboralViewModel InformacionLaboral { set; get; }

        public CrearEmpleadoInfoSalarialViewModel InformacionSalarial { set; get; }

        /// <summary>
        /// Used by the model binder. Every section except Hijos exists before the posted values are
        /// applied.
        /// </summary>
        public EditarEmpleadoViewModel()
        {
            DatosBasicos = new CrearEmpleadoDatosBasicosViewModel();
            ContactoEmergencia = new CrearEmpleadoContactoEmergenciaViewModel();
            Conyugue = new CrearEmpleadoConyugueViewModel();
            SeguridadSocial = new CrearEmpleadoSeguridadSocialViewModel();
            InformacionLaboral = new CrearEmpleadoInfoLaboralViewModel();
            InformacionSalarial = new CrearEmpleadoInfoSalarialViewModel();
        }

        /// <summary>
        /// Stores the arguments without null checks. EmpresaId and PersonaId are not parameters, so
        /// they stay 0.
        /// </summary>
        public EditarEmpleadoViewModel(long empleadoId, CrearEmpleadoDatosBasicosViewModel datosBasicos,
                                      CrearEmpleadoContactoEmergenciaViewModel contactoEmergencia, CrearEmpleadoConyugueViewModel conyugue,
                                      CrearEmpleadoHijosViewModel hijos, CrearEmpleadoSeguridadSocialViewModel seguridadSocial,
                                      CrearEmpleadoInfoLaboralViewModel informacionLaboral, CrearEmpleadoInfoSalarialViewModel informacionSalarial)
        {
            EmpleadoId = empleadoId;
            DatosBasicos = datosBasicos;
            ContactoEmergencia = contactoEmergencia;
            Conyugue = conyugue;
            Hijos = hijos;
            SeguridadSocial = seguridadSocial;
            InformacionLaboral = informacionLaboral;
            InformacionSalarial = informacionSalarial;
        }
    }
}

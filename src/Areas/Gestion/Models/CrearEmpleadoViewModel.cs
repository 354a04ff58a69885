/*
 * Composes the employee creation form from its section models (basic data, emergency contact,
 * spouse, children, social security, employment and salary), together with the company id,
 * commercial name and logo path for the page header. The parameterless constructor creates each
 * section except Hijos, which stays null until assigned. The other constructor stores the
 * instances it receives as given, and it leaves NombreComercial and LogoPath unset.
 */
namespace SelraVia.Areas.Gestion.Models
{
    public class CrearEmpleadoViewModel
    {
        public long EmpresaId { set; get; }
        public string NombreComercial { get; set; }
        public string LogoPath { get; set; }

        public CrearEmpleadoDatosBasicosViewModel DatosBasicos { set; get; }

        public CrearEmpleadoContactoEmergenciaViewModel ContactoEmergencia { set; get; }

        public CrearEmpleadoConyugueViewModel Conyugue { set; get; }

        public CrearEmpleadoHijosViewModel Hijos { set; get; }

        public CrearEmpleadoSeguridadSocialViewModel SeguridadSocial { set; get; }

        public CrearEmpleadoInfoLaboralViewModel InformacionLaboral { set; get; }

        public CrearEmpleadoInfoSalarialViewModel InformacionSalarial { set; get; }

        /// <summary>
        /// MVC's default model binder builds the model through this constructor and then fills the
        /// nested sections from the posted fields. Hijos is not created here.
        /// </summary>
        public CrearEmpleadoViewModel()
        {
            DatosBasicos = new CrearEmpleadoDatosBasicosViewModel();
            ContactoEmergencia = new CrearEmpleadoContactoEmergenciaViewModel();
            Conyugue = new CrearEmpleadoConyugueViewModel();
            SeguridadSocial = new CrearEmpleadoSeguridadSocialViewModel();
            InformacionLaboral = new CrearEmpleadoInfoLaboralViewModel();
            InformacionSalarial = new CrearEmpleadoInfoSalarialViewModel();
        }

        /// <summary>
        /// Assigns each argument directly, with no null checks. NombreComercial and LogoPath keep
        /// their default null.
        /// </summary>
        public CrearEmpleadoViewModel(long empresaId, CrearEmpleadoDatosBasicosViewModel datosBasicos,
                                      CrearEmpleadoContactoEmergenciaViewModel contactoEmergencia, CrearEmpleadoConyugueViewModel conyugue,
                                      CrearEmpleadoHijosViewModel hijos, CrearEmpleadoSeguridadSocialViewModel seguridadSocial,
                                      CrearEmpleadoInfoLaboralViewModel informacionLaboral, CrearEmpleadoInfoSalarialViewModel informacionSalarial)
        {
            EmpresaId = empresaId;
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

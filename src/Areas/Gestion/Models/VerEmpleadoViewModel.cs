/*
 * Read-only view of one employee, with Display attributes that supply the field labels. Most
 * values arrive as preformatted strings. The base salary is a double, and the benefit, food
 * vouchers and other amounts are nullable doubles. The emergency contact is stored as JSON text in
 * ContactoEmergencia. Two computed properties parse that text with Json.NET on every access and
 * return its "Nombre" and "Numero" values, or an empty string when the text is null or empty.
 */
using Newtonsoft.Json.Linq;
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{
    public class VerEmpleadoViewModel
    {
        public long Id { set; get; }

        // Datos básicos
        [Display(Name = "Primer Nombre")]
        public string PrimerNombre { set; get; }

        [Display(Name = "Segundo Nombre")]
        public string SegundoNombre { set; get; }

        [Display(Name = "Primer apellido")]
        public string PrimerApellido { set; get; }

        [Display(Name = "Segundo apellido")]
        public string SegundoApellido { set; get; }

        [Display(Name = "Tipo Documento")]
        public string TipoDocumento { set; get; }

        [Display(Name = "Documento")]
        public string Documento { set; get; }

        [Display(Name = "Sexo")]
        public string Sexo { set; get; }

        [Display(Name = "Correo electrónico")]
        public string Correo { set; get; }

        [Display(Name = "Fecha Nacimiento")]
        public string FechaNacimiento { set; get; }

        [Display(Name = "Estado civil")]
        public string EstadoCivil { set; get; }

        [Display(Name = "RH")]
        public string RH { set; get; }

        [Display(Name = "Dirección(es)")]
        public string Direcciones { set; get; }

        [Display(Name = "Teléfono")]
        public string Telefonos { set; get; }

        [Display(Name = "Celular")]
        public string Celulares { set; get; }

        /// <summary>
        /// Computed from ContactoEmergencia on each read. It has no setter, so it is read-only in
        /// views.
        /// </summary>
        [Display(Name = "Nombre Contacto Emergencia")]
        public string NombreContactoEmergencia
        {
            get
            {
                // Null or empty JSON yields an empty string, so the view shows a blank value
                // instead of parsing.
                if (string.IsNullOrEmpty(ContactoEmergencia)) return string.Empty;
                // JObject.Parse throws if the text is not valid JSON or is not an object, such as
                // an array.
                var obj = JObject.Parse(ContactoEmergencia);
                // For {"Nombre":"Luis","Numero":"555"} this returns Luis without quotes, because a
                // string JValue prints its raw text. If the key is missing, the indexer gives null
                // and the ToString call throws.
                return obj["Nombre"].ToString();
            }
        }

        [Display(Name = "Número Contacto Emergencia")]
        public string NumeroContactoEmergencia
        {
            get
            {
                if (string.IsNullOrEmpty(ContactoEmergencia)) return string.Empty;
                // Parses the same text again, independently of NombreContactoEmergencia. Each of
                // the two properties parses once per access.
                var obj = JObject.Parse(ContactoEmergencia);
                // Reads the "Numero" key. A missing key gives null, and the ToString call then
                // throws.
                return obj["Numero"].ToString();
            }
        }

        /// <summary>
        /// The raw JSON source for both computed contact properties. Both expect an object with
        /// "Nombre" and "Numero" keys.
        /// </summary>
        public string ContactoEmergencia { get; set; }

        public string FotoPath { set; get; }

        public long EmpresaId { set; get; }

        [Display(Name = "Cargo")]
        public string Cargo { set; get; }

        [Display(Name = "Unidad de negocio")]
        public string UnidadNegocio { set; get; }

        [Display(Name = "Área")]
        public string Area { set; get; }

        [Display(Name = "Fecha de ingreso")]
        public string FechaIngreso { set; get; }

        [Display(Name = "Fecha de retiro")]
        public string FechaRetiro { set; get; }

        [Display(Name = "Correo Empresarial")]
        public string CorreoEmpresarial { set; get; }

        /// <summary>
        /// An int count, so it defaults to 0 when the source leaves it unset.
        /// </summary>
        [Display(Name = "Número de hijos")]
        public int NumeroHijos { set; get; }

        [Display(Name = "Extensión")]
        public string Extension { set; get; }

        [Display(Name = "Entidad de Salud")]
        public string EntidadSalud { set; get; }

        [Display(Name = "Fondo de Cesantías")]
        public string EntidadCesantias { set; get; }

        [Display(Name = "Entidad de Riesgos Profesionales")]
        public string RiesgoProfesional { set; get; }

        [Display(Name = "Fondo de Pensiones")]
        public string EntidadPension { set; get; }

        /// <summary>
        /// Non-nullable, so an absent salary shows as 0.
        /// </summary>
        [Display(Name = "Salario Base (*)")]
        public double SalarioBase { set; get; }

        /// <summary>
        /// Nullable, unlike SalarioBase, so a missing amount stays null and is not shown as 0.
        /// Bonos and Otros follow the same rule.
        /// </summary>
        [Display(Name = "Beneficio No Prestacional")]
        public double? Beneficio { get; set; }

        [Display(Name = "Bonos Alimentación")]
        public double? Bonos { get; set; }

        [Display(Name = "Otros")]
        public double? Otros { get; set; }

    }
}

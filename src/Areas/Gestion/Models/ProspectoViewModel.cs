using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    /// <summary>
    /// View model para listar prospectos
    /// </summary>
    public class ListarProspectoViewModel
    {
        /// <summary>
        /// Constructor por defecto.
        /// </summary>
        public ListarProspectoViewModel()
        {
            // Both dropdown lists start empty so the filter view has lists even when no options
            // were loaded. The non-nullable id properties default to 0 when never set.
            this.Areas = new List<SelectListItem>();
            // This assignment omits the explicit this but targets the same property. AreaAuxId has
            // no display name and is not tied to the Areas list within this class. In
            // ProspectoViewModel, Salario is a string, so it holds display text rather than a
            // number that can be used in calculations.
            UnidadesNegocio = new List<SelectListItem>();
        }
        /// <summary>
        /// Identificador de la empresa.
        /// </summary>   
        public long EmpresaId { get; set; }
        /// <summary>
        /// Identificar de la unidad de negocio a la que aplica en prospecto.
        /// </summary>   
        [Display(Name = "Unidad de negocio")]
        public long UnidadNegocioProspectoId { get; set; }
        /// <summary>
        /// Listado de unidades de negocio.
        /// </summary>   
        public List<SelectListItem> UnidadesNegocio { get; set; }
        /// <summary>
        /// Identificar del area a la que aplica en prospecto.
        /// </summary>   
        [Display(Name = "Area")]
        public long AreaProspectoId { get; set; }
        /// <summary>
        /// Identificar auxiliar del area a la que aplica en prospecto.
        /// </summary>   
        public long AreaAuxId { get; set; }
        /// <summary>
        /// Listado de areas.
        /// </summary>   
        public List<SelectListItem> Areas { get; set; }
    }

    /// <summary>
    /// Viemodel que representa los datos de un prospecto.
    /// </summary>
    public class ProspectoViewModel
    {
        /// <summary>
        /// Identificador del prospecto
        /// </summary>
        public long Id { get; set; }
        /// <summary>
        /// Nombre de la persona.
        /// </summary>
        public string Nombre { get; set; }
        /// <summary>
        /// Sexo de la persona
        /// </summary>
        public string Sexo { get; set; }
        /// <summary>
        /// Tipo de documento de la persona.
        /// </summary>
        public string TipoDocumento { get; set; }
        /// <summary>
        /// Numero de identificación de la persona.
        /// </summary>
        public string Documento { get; set; }
        /// <summary>
        /// Telefono de la persona
        /// </summary>
        public string Telefono { get; set; }
        /// <summary>
        /// Celular de la persona
        /// </summary>
        public string Celular { get; set; }
        /// <summary>
        /// Cargo asignado a la persona.
        /// </summary>
        public string Cargo { get; set; }
        /// <summary>
        /// Modalidad de pago asociada al prospecto.
        /// </summary>
        public string ModalidadPago { get; set; }
        /// <summary>
        /// Salario asignado a la persona.
        /// </summary>
        public string Salario { get; set; }
    }

    
}

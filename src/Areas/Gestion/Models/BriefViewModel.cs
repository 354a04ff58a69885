/*
 * Models for briefs, which are named question sets tied to a UnidadNegocioId. They cover list and
 * row models, a create model that posts the name with its whole question list, an edit model for
 * the name, models for adding or editing a single question, and a status toggle. Question models
 * keep choice options in ListaOpciones, a list of strings. They expose Opciones, the string that
 * Utils.SerializeJsonFromList builds from that list, or null when the list is null or empty. Only
 * EditarPreguntaBriefViewModel can also set Opciones, which rebuilds ListaOpciones through
 * Utils.DeserializeJsonToList.
 */
using PPE.Utils;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Linq;
using System.Web.Mvc;

namespace SelraVia.Areas.Gestion.Models
{
    public class ListarBriefViewModel
    {
        public Int64 UnidadNegocioId {get; set;}
    }

    public class BriefViewModel
    {
        public Int64 Id {get; set;}
        public Int64 UnidadNegocioId {get; set;}
        public String Nombre {get; set;}
        public Boolean Estado {get; set;}
    }

    public class CrearBriefViewModel
    {
        public Int64 UnidadNegocioId {get; set;}
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public String Nombre {get; set;}
        /// <summary>
        /// Required fails only when the list is null; an empty List&lt;Pregunta&gt; still passes.
        /// The nested Pregunta items carry no validation attributes of their own.
        /// </summary>
        [Required]
        [Display(Name = "Preguntas (*)")]
        public List<Pregunta> ListaPreguntas {get; set;}

        public class Pregunta
        {
            public String Nombre {get; set;}
            public String Descripcion {get; set;}
            public Int64 TipoPregunta {get; set;}
            public Boolean Obligatorio {get; set;}
            public List<String> ListaOpciones {get; set;}

            /// <summary>
            /// The value is read-only and recomputed on each read. A list of two strings gives the
            /// serializer's output for them, while a null or empty list gives null, so callers can
            /// treat null as meaning no options.
            /// </summary>
            public String Opciones
            {
                get
                {
                    if (this.ListaOpciones == null || this.ListaOpciones.Count == 0)
                    {
                        return null;
                    }
                    return Utils.SerializeJsonFromList<String>(this.ListaOpciones);
                }
            }
        }
    }

    public class CrearPreguntaBriefViewModel
    {
        public CrearPreguntaBriefViewModel()
        {
            this.ListaTiposPreguntas = new List<SelectListItem>();
        }

        /// <summary>
        /// The question text is limited to 45 characters and the description to 200. The variant
        /// used while editing a brief allows 1000 for both.
        /// </summary>
        [Required]
        [StringLength(45)]
        [Display(Name = "Pregunta (*)")]
        public String Pregunta {get; set;}
        [Required]
        [StringLength(200)]
        [Display(Name = "Descripcion (*)")]
        public String Descripcion {get; set;}
        [Required]
        [Display(Name = "Tipo de pregunta (*)")]
        public Int64 TipoPregunta {get; set;}
        public List<SelectListItem> ListaTiposPreguntas {get; set;}
        [Required]
        [Display(Name = "Obligatoriedad (*)")]
        public Boolean Obligatorio {get; set;}
        [StringLength(45)]
        [Display(Name = "Opción")]
        public String Opcion {get; set;}
    }

    public class EditarBriefViewModel
    {
        public Int64 Id {get; set;}
        public Int64 UnidadNegocioId {get; set;}
        [Required]
        [StringLength(45)]
        [Display(Name = "Nombre (*)")]
        public String Nombre {get; set;}
    }

    public class PreguntaBriefViewModel
    {
        public Int64 Id {get; set;}
        public String Pregunta {get; set;}
        public String Tipo {get; set;}
        public Boolean Obligatorio {get; set;}
    }

    public class EditarPreguntaBriefViewModel
    {
        public EditarPreguntaBriefViewModel()
        {
            this.ListaTiposPreguntas = new List<SelectListItem>();
        }

        public Int64 PreguntaId {get; set;}
        public Int64 BriefId {get; set;}
        [Required]
        [StringLength(45)]
        [Display(Name = "Pregunta (*)")]
        public String Pregunta {get; set;}
        [Required]
        [StringLength(200)]
        [Display(Name = "Descripcion (*)")]
        public String Descripcion {get; set;}
        [Required]
        [Display(Name = "Tipo de pregunta (*)")]
        public Int64 TipoPregunta {get; set;}
        public List<SelectListItem> ListaTiposPreguntas {get; set;}
        [Required]
        [Display(Name = "Obligatoriedad (*)")]
        public Boolean Obligatorio {get; set;}
        /// <summary>
        /// Only this single entry is length-checked, at 45 characters. The strings in ListaOpciones
        /// get no validation from these attributes.
        /// </summary>
        [StringLength(45)]
        [Display(Name = "Opción")]
        public String Opcion {get; set;}
        public List<String> ListaOpciones {get; set;}

        public String Opciones
        {
            get
            {
                if (this.ListaOpciones == null || this.ListaOpciones.Count == 0)
                {
                    return null;
                }
                return Utils.SerializeJsonFromList<String>(this.ListaOpciones);
            }
            // Setting Opciones replaces ListaOpciones with whatever Utils.DeserializeJsonToList
            // returns. A value produced by the getter can therefore be assigned back to rebuild
            // the list.
            set
            {
                this.ListaOpciones = Utils.DeserializeJsonToList<String>(value);
            }
        }
    }

    public class CrearPreguntaEditarBriefViewModel
    {
        public CrearPreguntaEditarBriefViewModel()
        {
            this.ListaTiposPreguntas = new List<SelectListItem>();
        }

        public Int64 BriefId {get; set;}
        /// <summary>
        /// Question and description allow up to 1000 characters here, against 45 and 200 in the
        /// other question models.
        /// </summary>
        [Required]
        [StringLength(1000)]
        [Display(Name = "Pregunta (*)")]
        public String Pregunta {get; set;}
        [Required]
        [StringLength(1000)]
        [Display(Name = "Descripcion (*)")]
        public String Descripcion {get; set;}
        [Required]
        [Display(Name = "Tipo de pregunta (*)")]
        public Int64 TipoPregunta {get; set;}
        public List<SelectListItem> ListaTiposPreguntas {get; set;}
        [Required]
        [Display(Name = "Obligatoriedad (*)")]
        public Boolean Obligatorio {get; set;}
        [StringLength(45)]
        [Display(Name = "Opción")]
        public String Opcion {get; set;}
        public List<String> ListaOpciones {get; set;}

        public String Opciones
        {
            get
            {
                if (this.ListaOpciones == null || this.ListaOpciones.Count == 0)
                {
                    return null;
                }
                return Utils.SerializeJsonFromList<String>(this.ListaOpciones);
            }
        }
    }

    public class CambiarEstadoBriefViewModel
    {
        public Int64 Id {get; set;}
        public Boolean Estado {get; set;}
    }
}

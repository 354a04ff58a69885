/*
 * Request and display shapes for a company's rate table, in three levels: groups, subgroups under
 * a group, and items under a subgroup. Each level has a list row, create and edit forms, and a
 * delete request that carries only Id. MVC checks the DataAnnotations rules on the forms when it
 * binds a post. List rows hold every value as text, while the forms hold the group, subgroup and
 * tax selections as long values. None of these classes runs logic of its own.
 */
using System.ComponentModel.DataAnnotations;

namespace SelraVia.Areas.Gestion.Models
{

    /// <summary>
    /// Carries only the company whose rate table is being viewed.
    /// </summary>
    public class TarifarioViewModel
    {
        public long EmpresaId { get; set; }
    }
    public class ListarTarifarioGrupoViewModel
    {
        public long Id { get; set; }

        public string Nombre { get; set; }
    }
    /// <summary>
    /// Nombre is Required, so an empty or whitespace-only post fails. The binder turns an empty
    /// post into null.
    /// </summary>
    public class CrearTarifarioGrupoViewModel
    {
        public long EmpresaId { get; set; }
        [Required]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
    }
    public class EditarTarifarioGrupoViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        [Required]
        [Display(Name = "Nombre (*)")]
        public string Nombre { get; set; }
    }
    public class EliminarTarifarioGrupoViewModel
    {
        public long Id { get; set; }
    }

    public class ListarTarifarioSubGrupoViewModel
    {
        public long Id { get; set; }

        public string NombreGrupo { get; set; }

        public string SubNombre { get; set; }
    }
    public class CrearTarifarioSubGrupoViewModel
    {
        public long EmpresaId { get; set; }
        /// <summary>
        /// NombreGrupo is a long here, while the list row holds NombreGrupo as text. Required on a
        /// non-nullable long cannot treat 0 as missing, so a posted 0 passes.
        /// </summary>
        [Required]
        [Display(Name = "Grupo (*)")]
        public long NombreGrupo { get; set; }
        [Required]
        [Display(Name = "SubGrupo (*)")]
        public string SubNombre { get; set; }

    }
    public class EditarTarifarioSubGrupoViewModel
    {
        public long Id { get; set; }
        public long EmpresaId { get; set; }
        [Required]
        [Display(Name = "Grupo (*)")]
        public long NombreGrupo { get; set; }
        [Required]
        [Display(Name = "SubGrupo (*)")]
        public string SubNombre { get; set; }
    }
    public class EliminarTarifarioSubGrupoViewModel
    {
        public long Id { get; set; }
    }
    public class ListarTarifarioItemViewModel
    {
        public long Id { get; set; }

        public string NombreGrupo { get; set; }

        public string SubNombre { get; set; }

        public string Item { get; set; }

        public string Tarifas { get; set; }

        public string Impuesto { get; set; }

        public string Valor { get; set; }

        public string Volumen { get; set; }

        public string DescuentosAdicionales { get; set; }

    }
    /// <summary>
    /// The create form binds the group, subgroup and rate through NombreGrupo, SubNombre and
    /// Tarifas. The edit form binds them through GrupoId, SubGrupoId and Tarifa, so the posted
    /// field names differ between the two forms.
    /// </summary>
    public class CrearTarifarioItemViewModel
    {
        public long GesEmpresaId { get; set; }
        [Required]
        [Display(Name = "Grupo (*)")]
        public long NombreGrupo { get; set; }
        [Required]
        [Display(Name = "SubGrupo (*)")]
        public long SubNombre { get; set; }
        [Required]
        [Display(Name = "Item (*)")]
        public string Item { get; set; }
        [Required]
        [Display(Name = "Tarifa (*)")]
        public string Tarifas { get; set; }
        [Required]
        [Display(Name = "Impuesto (*)")]
        public long Impuesto { get; set; }
        /// <summary>
        /// Valor has no Required attribute, so it may bind as null. Every other text field on this
        /// form must be non-blank.
        /// </summary>
        public string Valor { get; set; }
        [Required]
        [Display(Name = "Volúmen (*)")]
        public string Volumen { get; set; }
        [Required]
        [Display(Name = "Descuentos Adicionales (*)")]
        public string DescuentosAdicionales { get; set; }
    }
    public class EditarTarifarioItemViewModel
    {
        public long Id { get; set; }
        public long GesEmpresaId { get; set; }
        /// <summary>
        /// ParPaisId appears on the edit form only, not on the create form.
        /// </summary>
        public long ParPaisId { get; set; }
        [Required]
        [Display(Name = "Grupo (*)")]
        public long GrupoId { get; set; }
        [Required]
        [Display(Name = "SubGrupo (*)")]
        public long SubGrupoId { get; set; }
        [Required]
        [Display(Name = "Item (*)")]
        public string Item { get; set; }
        [Required]
        [Display(Name = "Tarifa (*)")]
        public string Tarifa { get; set; }
        [Required]
        [Display(Name = "Impuesto (*)")]
        public long Impuesto { get; set; }
        public string Valor { get; set; }
        [Required]
        [Display(Name = "Volúmen (*)")]
        public string Volumen { get; set; }
        [Required]
        [Display(Name = "Descuentos Adicionales (*)")]
        public string DescuentosAdicionales { get; set; }
    }
    public class EliminarTarifarioItemViewModel
    {
        public long Id { get; set; }
    }
    public class ConsultarTarifarioItemPorIdViewModel
    {
        public long Id { get; set; }
        public string Tarifa { get; set; }
        public long Impuesto { get; set; }
        public string Valor { get; set; }
        public string Volumen { get; set; }
    }
    /// <summary>
    /// Holds a Minimo and Maximo pair as long values, with Valor as a double and Volumen as a
    /// float. The item models keep Valor and Volumen as strings instead.
    /// </summary>
    public class RangoTarifarioViewModel
    {
        public long Minimo { get; set; }
        public long Maximo { get; set; }
        public double Valor { get; set; }
        public float Volumen { get; set; }
    }
}

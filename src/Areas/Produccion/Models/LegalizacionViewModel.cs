using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Web;
using System.Web.Mvc;
using SelraVia.Helpers;

namespace SelraVia.Areas.Produccion.Models
{
    public class LegalizacionViewModel
    {

        /// <summary>
        /// La idea es esta clase pueda ser usada tanto para los métodos GET como POST de listar legalizaciones, crear legalizaciones y editar legalzaciones.
        /// Por esta razón hay propiedades que no se usan todavía como por ejemplo "LegalizacionId". Aunque en este punto LegalizacionId=null debido a
        /// que no se ha creado todavía la legalizacion, después de haberse creado, el metodo GET tendrá un valor en la propiedad LegalizacionId entonces
        /// el frontend podrá indagar en el controlador el listado de legalizaciones y sus detalles.
        /// Se procede de acuerdo al AnticipoId que fue obtenido después de consultar los datos que gestionan los clientes, eso se realiza enseguida de obtener el 100% del anticipo
        /// </summary>
        public LegalizacionViewModel() {
            Retenciones = new List<string>();
            ListaRetenciones = new List<SelectListItem>();
        }

        /// <summary>
        /// En esta propiedad se hace un acumulado de los subtotales de todos las facturas agregadas como registros legalizados
        /// </summary>
        [Display(Name = "Total legalizado ($)")]
        public decimal? TotalLegalizado { get; set; }


        /// <summary>
        ///Debe ser capturado después de que el usuario ha ingresado el porcentaje a aprobar por el anticipo
        /// </summary>
        [Display(Name = "Total Anticipo ($)")]
        public decimal? TotalAnticipo { get; set; }
        /// <summary>
        /// Corresponde al identificador o número que identifica un número determinado de legalización o de varias legalizaciones
        /// </summary>
        public long? LegalizacionId { get; set; }
        public long? Porcentaje { get; set; }
        public long AnticipoId { get; set; }

        /// <summary>
        /// Este campo hace referencia a el concepto de la factura.
        /// </summary>
        [Display(Name = "Concepto: (*)")]
        public string Concepto { get; set; }
        /// <summary>
        /// En esta propiedad el usuario ingresa el valor de una factura
        /// </summary>
        [Display(Name = "Valor ($)")]
        public decimal? ValorItem { get; set; }
        [Display(Name = "Retencion ($)")]
        public decimal? Retencion { get; set; }

        /// <summary>
        /// Si el valor de esta propiedad es true significa que el formulario mostrará unos campos disponibles para que el usuario ingrese manualmente
        /// el valor del impuesto de la factura en edición, en caso contrario el usuario puede dejar el valor en cero porque el sistema ya tiene pre
        /// cargado los valores de los impuestos y lo obtiene de acuerdo al tipo de impuesto seleccionado
        /// </summary>
        [Display(Name = "Ingresar Impuesto Manualmente")]
        public bool Manual { get; set; }

        /// <summary>
        /// Esta propiedad corresponde al IVA que se aplica a la factura en edición.
        /// </summary> 
        [Display(Name = "Impuestos (*)")]
        public long? ImpuestoId { get; set; }
        [Display(Name = "Total impuestos ($)")]
        public decimal? TotalImpuestos { get; set; }
        /// <summary>
        /// Esta propiedad contiene el valor total de los campos "ValorItem "+ "TotalImpuesto", cuando el campo "Manual" es false entonces el TotalMasIva se refleja en pantalla, en caso contrario el
        /// formulario mostrará unos campos adicionales donde el usuario ingresa el valor del impuesto.
        /// </summary>
        [Display(Name = "Total ($)")]
        public decimal? Total { get; set; }

        [Display(Name = "Fecha de la factura: (*)")]
        public string FechaFactura { get; set; }

        [Display(Name = "Numero de la factura: (*)")]
        public string NumeroFactura { get; set; }

        [Display(Name = "Nit (*)")]
        public string Nit { get; set; }
        [Display(Name = "Beneficiario: (*)")]
        public string Beneficiario { get; set; }
        [Display(Name = "Telefono: (*)")]
        public string Telefono { get; set; }

        [Display(Name = "País (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Display(Name = "Departamento (*)")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }

        [Display(Name = "Ciudad (*)")]
        public long CiudadId { get; set; }
        public List<SelectListItem> ListaCiudades { get; set; }
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Dirección (*)")]

        public string Direccion { get; set; }


        [Display(Name = "Seleccione el archivo en (PDF): ")]
        public long Documento { get; set; }




        //esta propiedad es usada cuando se descarga el adjunto seleccionado por el usuario
        public List<FileP> Adjuntos { get; set; }



        //Esta propiedad es usada cuando se muestran los adjuntos asociados a una factura
        public List<Adjunto> ListaAdjuntos { get; set; }

        public string AdjuntoComprimido { get; set; }

        //Esta propiectad es usada pra almacenar la ruta donde se almacena el adjunto en el servidor
        public class Adjunto
        {
            public string Nombre { get; set; }
            public string Ruta { get; set; }
            public string OriginalName { get; set; }
        }

        /// <summary>
        /// La idea es esta propiedad pueda ser usada tanto para la consulta de la info facturada y confirmada por el cliente, y la información
        /// listada después de haber gestionado que el cliente continué con la edición.
        /// Es importante saber que esta propiedad contendrá los datos del ietm legalizado y mostrará además lo hará para las distintas versiones del presupuesto.
        /// La idea es que las facturas legalizadas por el cliente no se puedan borrar cuando la legalización proceda a ser editada  
        /// </summary>
        public List<LegalizacionesDetalleAnticipoViewModel> Legalizaciones { get; set; }
        [Display(Name = "Retenciones")]
        public List<string> Retenciones { get; set; }
        public List<SelectListItem> ListaRetenciones { get; set; }
    }

    public class LegalizacionesDetalleAnticipoViewModel
    {
        public long ImpuestoId { get; set; }
        public long Anticipo { get; set; }
        public string Concepto { get; set; }
        public decimal ValorItem { get; set; }
        public decimal TotalImpuestos { get; set; }
        public decimal Total { get; set; }
        public string FechaFactura { get; set; }
        public string NumeroFactura { get; set; }

        public string Nit { get; set; }
        public string Beneficiario { get; set; }
        public string Telefono { get; set; }
        public string Direccion { get; set; }
        public string Ciudad { get; set; }

        public FileP Adjuntos { get; set; }
        public long? Porcentaje { get; set; }

        public string Manual { get; set; }
        public decimal? Retencion { get; set; }
        public decimal? Reintegro { get; set; }

    }

    public class ListarLegalizacionesViewModel
    {
        public long Id { get; set; }
        public long Version { get; set; }
        public long PresupuestoId { get; set; }
        public long VersionPresupuesto { get; set; }
        public long Anticipo { get; set; }
        public decimal TotalLegalizado { get; set; }
        public decimal TotalAnticipo { get; set; }
        public string Estado { get; set; }
        public string FechaRegistro { get; set; }
        public string UsuarioRegistro { get; set; }
    }
    /// <summary>
    /// Esta clase se usa para treer detalles de las legalizaciones realziadas, da la idea traer los valores globales de la legalziación
    /// </summary>
    public class ConsultarDetalleLegalizacionViewModel
    {
        [Display(Name = "Número de la Legalización: ")]
        public long LegalizacionId { get; set; }
        [Display(Name = "Versión legalización: ")]
        public long Version { get; set; }

        [Display(Name = "Anticipo: ")]
        public long AnticipoId { get; set; }
        [Display(Name = "Legalización ($): ")]
        public decimal Valor { get; set; }
        [Display(Name = "Impuestos ($): ")]
        public decimal Impuestos { get; set; }
        [Display(Name = "Total ($): ")]
        public decimal Total { get; set; }
        [Display(Name = "Estado: ")]
        public string Estado { get; set; }
        [Display(Name = "Usuario registró: ")]
        public string UsuarioRegistro { get; set; }
        [Display(Name = "Fecha de registro: ")]
        public string FechaRegistro { get; set; }
    }

    /// <summary>
    /// Esta clase se usa para traer la información por cada legalización, se utiliza un identificador único para consultar la info del ietm a traer.
    /// </summary>
    public class ListarItemLegalizacionDetalleViewModel
    {
        public long Id { get; set; }
        public long LegalizacionId { get; set; }
        public string NumeroFactura { get; set; }
        public string Concepto { get; set; }
        public decimal Valor { get; set; }
        public decimal Impuestos { get; set; }
        public decimal Total { get; set; }
        public string FechaFactura { get; set; }
        public string Nit { get; set; }
        public string Beneficiario { get; set; }
        public string Direccion { get; set; }
        public string Telefono { get; set; }
        public string Ciudad { get; set; }
        public string Adjunto { get; set; }
        public long Estado { get; set; }
    }

    public class EditarLegalizacionViewModel
    {
        public long Id { get; set; }
        public long LegalizacionId { get; set; }

        public long AnticipoId { get; set; }

        public long? Porcentaje { get; set; }

        [Display(Name = "Concepto: (*)")]
        public string Concepto { get; set; }

        [Display(Name = "Valor ($)")]
        public decimal ValorItem { get; set; }

        [Display(Name = "Ingresar Impuesto Manualmente")]
        public bool Manual { get; set; }

        [Display(Name = "Impuestos")]
        public long? ImpuestoId { get; set; }
        public List<SelectListItem> ListaImpuestos { get; set; }

        [Display(Name = "Total impuestos ($)")]
        public decimal TotalImpuestos { get; set; }

        [Display(Name = "Total ($)")]
        public decimal Total { get; set; }

        [Display(Name = "Fecha de la factura: (*)")]
        public string FechaFactura { get; set; }

        [Display(Name = "Numero de la factura: (*)")]
        public string NumeroFactura { get; set; }

        [Display(Name = "Nit (*)")]
        public string Nit { get; set; }
        [Display(Name = "Beneficiario: (*)")]
        public string Beneficiario { get; set; }
        [Display(Name = "Telefono: (*)")]
        public string Telefono { get; set; }

        [Display(Name = "País (*)")]
        public long PaisId { get; set; }
        public List<SelectListItem> ListaPaises { get; set; }

        [Display(Name = "Departamento (*)")]
        public long DepartamentoId { get; set; }
        public List<SelectListItem> ListaDepartamentos { get; set; }

        [Display(Name = "Ciudad (*)")]
        public long CiudadId { get; set; }
        public List<SelectListItem> ListaCiudades { get; set; }
        [StringLength(100, MinimumLength = 5)]
        [Display(Name = "Dirección (*)")]
        public string Direccion { get; set; }


        [Display(Name = "Seleccione el archivo en (PDF): ")]
        public long Documento { get; set; }




        //esta propiedad es usada cuando se descarga el adjunto seleccionado por el usuario
        public List<FileP> Adjuntos { get; set; }

        public List<Adjunto> ListaAdjuntos { get; set; }

        public string AdjuntoComprimido { get; set; }

        public bool Estado { get; set; }

        public decimal Retencion { get; set; }

        //Esta propiectad que se usa pra almacenar la ruta donde se almacena el adjunto en el servidor
        public class Adjunto
        {
            public string Nombre { get; set; }
            public string Ruta { get; set; }
            public string OriginalName { get; set; }
        }

      




    }


    public class LegalizacionesAnticipoViewModel
    {
        public long Id { get; set; }
        public long ProPresupuestoAnticipoId { get; set; }
        public long Reintegro { get; set; }
        public string NumeroFactura { get; set; }
        public string Concepto { get; set; }
        public decimal Valor { get; set; }
        public decimal Impuestos { get; set; }
      

        public decimal TotalLegalizacion { get; set; }
        public string FechaFactura { get; set; }

        public string Nit { get; set; }
        public string Beneficiario { get; set; }
        public string Direccion { get; set; }
        public string Telefono { get; set; }
        public string Ciudad { get; set; }
        public string Adjunto { get; set; }
        
      

   
    }

}

/*
 * Plain data carriers for the invoice approval flow and related queries: a pair of email
 * addresses, the fields that fill an email body, one row of an approval hierarchy, and a client's
 * billing values. None of them has any behaviour.
 */
using SelraVia.Helpers;
using System.ComponentModel.DataAnnotations;
using DataAnnotationsExtensions;

namespace SelraVia.Areas.Produccion.Models
{
	public class CorreosUsuariosViewModel
	{
		public string CorreoPersonal { get; set; }
		public string CorreoEmpresarial { get; set; }
	}

	public class CuerpoCorreoViewModel
	{
		public string NombreEmpresa { get; set; }
		public string NombreCliente { get; set; }
		public string NombreProducto { get; set; }
		public string Director { get; set; }
		public string Ejecutivo { get; set; }
		public string NombreOT { get; set; }
		public string ReferenciaOT { get; set; }
		public string Referencia { get; set; }
		public string ConsecutivoInterno { get; set; }
		public string ConsecutivoExterno { get; set; }
	}

	public class ConsultarJerarquia
	{
		public long Id { get; set; }
		public string Nombre { get; set; }
		public string NombreUsuario { get; set; }
		public long GrupoId { get; set; }
		/// <summary>
		/// Fecha is a string marked with the dd/MM/yyyy format attribute, and Hora is kept apart as
		/// its own string.
		/// </summary>
		[Fecha("dd/MM/yyyy")]
		public string Fecha { get; set; }
		public string Hora { get; set; }
		public string Observacion { get; set; }
	}

	public class ConsultarValoresFacturacionCliente
	{
		/// <summary>
		/// Both amounts are held as strings rather than numeric types, so nothing here can sum or
		/// compare them as numbers.
		/// </summary>
		public string ValorPendientePorFacturar { get; set; }
		public string ValorTotalFactura { get; set; }
	}
}

/*
 * Holds one listing row of data with no logic: dates and times arrive as already-formatted
 * strings, and identifiers and counts are 64-bit integers.
 */
using System;
using System.Web;

namespace SelraVia.Areas.Trafico.Models
{
  public class ListaSolicitudesPendientesViewModel
  {
    public string FechaCreacion { get; set; }
    public string Fecha { get; set; }
    public string Depto { get; set; }
    public string HoraCreacion { get; set; }
    public Int64 Id { get; set; }
    public string SolicitadoPor { get; set; }
    public string TipoRequerimiento { get; set; }
    public string Titulo { get; set; }
    public string Descripcion { get; set; }
    public string Marca { get; set; }
    public string Empresa { get; set; }
    public string Status { get; set; }
    public string StatusDir { get; set; }
    public string Archivo { get; set; }
    public string Path { get; set; }
    /// <summary>
    /// Estado and EstadoId come as a pair, display text beside a numeric id, and Marca and MarcaId
    /// are split the same way.
    /// </summary>
    public string Estado { get; set; }
    public Int64 EstadoId { get; set; }
    public Int64 TotalContactos { get; set; }
    public Int64 MarcaId { get; set; }
  }
}

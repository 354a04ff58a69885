/*
 * Taxes per country and tax type: CRUD plus option lists. Create and edit pass Duplicado to
 * Guardar. ListarRetencionesPorPais keeps only the taxes whose type code starts with R.
 * ListarRetencionesEmpresa splits a comma-separated id text and casts the pieces to bigint: "1,5"
 * returns ids 1 and 5. A null text becomes "", which string_to_array turns into an empty array, so
 * no rows match.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    public class ImpuestoBl : BaseBl
    {
        /// <summary>
        /// Passed as Guardar's last argument by Crear and Editar.
        /// </summary>
        private const string Duplicado = "Ya existe un impuesto con ese nombre en el país.";

        public ImpuestoBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Porcentaje is cast to text, and Estado is rendered as 'Activo' or 'Inactivo'.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, @"SELECT i.Id, i.Nombre, p.Nombre AS Pais, CASE WHEN i.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado,
                ti.Nombre AS TipoImpuesto, ti.Sigla AS SiglaTipoImpuesto, CAST(i.Porcentaje AS text) AS Porcentaje
                FROM Impuesto i JOIN Pais p ON p.Id = i.PaisId JOIN TipoImpuesto ti ON ti.Id = i.TipoImpuestoId");

        /// <summary>
        /// Returns Porcentaje and Estado unconverted, for the edit form.
        /// </summary>
        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, PaisId, TipoImpuestoId, Porcentaje, Estado FROM Impuesto WHERE Id = @id", new { id });

        /// <summary>
        /// Estado is not part of this insert.
        /// </summary>
        public Transaction Crear(CrearImpuestoViewModel model) =>
            Guardar("INSERT INTO Impuesto (Nombre, PaisId, TipoImpuestoId, Porcentaje) VALUES (@Nombre, @PaisId, @TipoImpuestoId, @Porcentaje)",
                new { model.Nombre, model.PaisId, model.TipoImpuestoId, model.Porcentaje }, "Impuesto creado correctamente.", Duplicado);

        /// <summary>
        /// This edit can also change the country and tax type.
        /// </summary>
        public Transaction Editar(EditarImpuestoViewModel model) =>
            Guardar("UPDATE Impuesto SET Nombre = @Nombre, PaisId = @PaisId, TipoImpuestoId = @TipoImpuestoId, Porcentaje = @Porcentaje, Estado = @Estado WHERE Id = @Id",
                new { model.Id, model.Nombre, model.PaisId, model.TipoImpuestoId, model.Porcentaje, model.Estado }, "Impuesto editado correctamente.", Duplicado);

        /// <summary>
        /// Returns the percentage alone, typed as a nullable float.
        /// </summary>
        public Transaction ConsultarPorcentaje(long id) =>
            ConsultarUno<float?>("SELECT Porcentaje FROM Impuesto WHERE Id = @id", new { id });

        /// <summary>
        /// Impuestos activos de un país, en su orden: por tipo de impuesto y nombre.
        /// </summary>
        public Transaction ListarOpcionesOrdenablesPorPais<T>(long paisId) =>
            ConsultarLista<T>(@"SELECT i.Id AS Value, i.Nombre AS Text, i.Porcentaje FROM Impuesto i
                WHERE i.Estado AND i.PaisId = @paisId ORDER BY i.TipoImpuestoId, i.Nombre", new { paisId });

        /// <summary>
        /// Impuestos activos de un país que una empresa puede tomar (Value, Text).
        /// </summary>
        public Transaction ListarOpcionesRentablesPorPais<T>(long paisId) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Impuesto WHERE Estado AND PaisId = @paisId ORDER BY Nombre", new { paisId });

        /// <summary>
        /// Retenciones activas (tipos de impuesto de sigla R...) de un país.
        /// </summary>
        public Transaction ListarRetencionesPorPais<T>(long paisId) =>
            ConsultarLista<T>(@"SELECT CAST(i.Id AS text) AS Value, i.Nombre AS Text FROM Impuesto i JOIN TipoImpuesto ti ON ti.Id = i.TipoImpuestoId
                WHERE i.Estado AND i.PaisId = @paisId AND ti.Sigla LIKE 'R%' ORDER BY i.Nombre", new { paisId });

        /// <summary>
        /// Porcentaje de cada retención de la lista de Id separados por coma.
        /// </summary>
        public Transaction ListarRetencionesEmpresa<T>(string retenciones) =>
            ConsultarLista<T>(@"SELECT CAST(Id AS text) AS Id, Porcentaje AS Value FROM Impuesto
                WHERE Id = ANY (CAST(string_to_array(@retenciones, ',') AS bigint[])) ORDER BY Id", new { retenciones = retenciones ?? "" });
    }
}

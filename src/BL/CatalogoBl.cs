using PPE.Utils;

namespace BL
{
    /// <summary>
    /// Catálogo de nombre y estado (tipos, entidades): lista, consulta, crea, edita y ofrece opciones.
    /// Con padre (p. ej. el país), la tabla guarda su Id en la columna que nombra el modelo y la lista muestra su nombre.
    /// </summary>
    public abstract class CatalogoBl : BaseBl
    {
        private readonly string _tabla, _duplicado, _columnaPadre, _listar;

        protected CatalogoBl(SesionModel sesion, string tabla, string descripcion, string tablaPadre = null, string columnaPadre = null, string aliasPadre = null)
            : base(sesion)
        {
            _tabla = tabla;
            _duplicado = "Ya existe " + descripcion + " con ese nombre.";
            _columnaPadre = columnaPadre;
            _listar = "SELECT t.Id, t.Nombre" + (tablaPadre == null ? "" : ", p.Nombre AS " + aliasPadre) +
                ", CASE WHEN t.Estado THEN 'Activo' ELSE 'Inactivo' END AS Estado FROM " + tabla + " t" +
                (tablaPadre == null ? "" : " JOIN " + tablaPadre + " p ON p.Id = t." + columnaPadre);
        }

        private string Padre(string formato) => _columnaPadre == null ? "" : string.Format(formato, _columnaPadre);

        public Transaction Listar<T>(RequestDT request) => Paginar<T>(request, _listar);

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Estado" + Padre(", {0}") + " FROM " + _tabla + " WHERE Id = @id", new { id });

        public Transaction Crear(object model) =>
            Guardar("INSERT INTO " + _tabla + " (Nombre" + Padre(", {0}") + ") VALUES (@Nombre" + Padre(", @{0}") + ")",
                model, "Registro creado correctamente.", _duplicado);

        public Transaction Editar(object model) =>
            Guardar("UPDATE " + _tabla + " SET Nombre = @Nombre, Estado = @Estado" + Padre(", {0} = @{0}") + " WHERE Id = @Id",
                model, "Registro editado correctamente.", _duplicado);

        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM " + _tabla + " WHERE Estado ORDER BY Nombre");

        /// <summary>
        /// Opciones activas de un padre (p. ej. las de un país).
        /// </summary>
        protected Transaction ListarOpcionesPorPadre<T>(long id) =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM " + _tabla + " WHERE Estado AND " + _columnaPadre + " = @id ORDER BY Nombre", new { id });
    }
}

/*
 * CRUD and an option list for countries. Create and edit bind the whole view model and pass
 * Duplicado to Guardar.
 */
using PPE.Utils;
using SelraVia.Areas.Parametrizacion.Models;

namespace BL.Parametrizacion
{
    public class PaisBl : BaseBl
    {
        private const string Duplicado = "Ya existe un país con ese nombre.";

        public PaisBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>
        /// Estado comes back as the raw column.
        /// </summary>
        public Transaction Listar<T>(RequestDT request) =>
            Paginar<T>(request, "SELECT Id, Nombre, Moneda, SimboloMonetario, Estado FROM Pais");

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, Nombre, Moneda, SimboloMonetario, Estado FROM Pais WHERE Id = @id", new { id });

        public Transaction Crear(CrearPaisViewModel model) =>
            Guardar("INSERT INTO Pais (Nombre, Moneda, SimboloMonetario) VALUES (@Nombre, @Moneda, @SimboloMonetario)",
                model, "País creado correctamente.", Duplicado);

        public Transaction Editar(EditarPaisViewModel model) =>
            Guardar("UPDATE Pais SET Nombre = @Nombre, Moneda = @Moneda, SimboloMonetario = @SimboloMonetario, Estado = @Estado WHERE Id = @Id",
                model, "País editado correctamente.", Duplicado);

        /// <summary>
        /// Lists only active countries, with the id as text and sorted by name.
        /// </summary>
        public Transaction ListarOpciones<T>() =>
            ConsultarLista<T>("SELECT CAST(Id AS text) AS Value, Nombre AS Text FROM Pais WHERE Estado ORDER BY Nombre");
    }
}

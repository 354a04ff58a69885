/*
 * Manages the briefs (questionnaires) of a business unit and their questions, stored in GesBrief
 * and GesBriefPregunta. Crear writes the brief and its first questions in one database
 * transaction, taking the new Id from RETURNING. Later questions are added, edited or deleted one
 * at a time through Guardar. When a question is added or edited singly, its options are stored as
 * a JSON list that Opciones builds from the list plus the single typed option.
 */
using Dapper;
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using System.Collections.Generic;
using System.Linq;

namespace BL.Gestion
{
    /// <summary>
    /// Briefs (cuestionarios) de una unidad de negocio y sus preguntas.
    /// </summary>
    public class BriefBl : BaseBl
    {
        /// <summary>
        /// Returned on a unique violation when a brief is created or renamed.
        /// </summary>
        private const string Duplicado = "Ya existe un brief con ese nombre en la unidad de negocio.";
        /// <summary>
        /// Shared by Crear and CrearPregunta; each caller must supply the BriefId, Pregunta,
        /// Descripcion, TipoPregunta, Obligatorio and Opciones parameters.
        /// </summary>
        private const string InsertarPregunta = @"INSERT INTO GesBriefPregunta (GesBriefId, Pregunta, Descripcion, TipoPreguntaBriefId, Obligatorio, Opciones)
            VALUES (@BriefId, @Pregunta, @Descripcion, @TipoPregunta, @Obligatorio, @Opciones)";

        public BriefBl(SesionModel sesion = null) : base(sesion) { }

        /// <summary>Las opciones de la lista más la opción escrita en el campo Opción.</summary>
        private static string Opciones(List<string> lista, string opcion)
        {
            // A null list counts as empty, and blank entries, including a blank opcion, are
            // dropped. For example, ["Sí", " "] with opcion "No" keeps ["Sí", "No"], list entries
            // first.
            var opciones = (lista ?? new List<string>()).Concat(new[] { opcion }).Where(o => !string.IsNullOrWhiteSpace(o)).ToList();
            // When nothing is left, the column gets NULL rather than an empty JSON list.
            return opciones.Count == 0 ? null : Utils.SerializeJsonFromList(opciones);
        }

        /// <summary>
        /// Estado comes back as the raw boolean, unlike the lists that turn it into Activo/Inactivo
        /// text.
        /// </summary>
        public Transaction Listar<T>(long id, RequestDT request) =>
            Paginar<T>(request, "SELECT Id, UnidadNegocioId, Nombre, Estado FROM GesBrief WHERE UnidadNegocioId = @id", new { id });

        /// <summary>
        /// Crea el brief con sus preguntas (las que traen nombre); sin preguntas no se crea.
        /// </summary>
        public Transaction Crear(CrearBriefViewModel model)
        {
            // Questions with a blank Nombre are ignored, so a form with only blank rows counts as
            // having no questions.
            var preguntas = (model.ListaPreguntas ?? new List<CrearBriefViewModel.Pregunta>()).Where(p => !string.IsNullOrWhiteSpace(p.Nombre)).ToList();
            // This check runs before any connection is opened, so a brief is never inserted
            // without questions.
            if (preguntas.Count == 0)
                return new Transaction { Message = "El brief debe tener al menos una pregunta." };
            return Ejecutar(c =>
            {
                using (var tx = c.BeginTransaction())
                {
                    var briefId = c.ExecuteScalar<long>("INSERT INTO GesBrief (UnidadNegocioId, Nombre) VALUES (@UnidadNegocioId, @Nombre) RETURNING Id",
                        new { model.UnidadNegocioId, model.Nombre }, tx);
                    // Each question is inserted with the new brief's Id. Here p.Opciones is passed
                    // as it arrives, whereas CrearPregunta builds it with Opciones.
                    foreach (var p in preguntas)
                        c.Execute(InsertarPregunta, new { BriefId = briefId, Pregunta = p.Nombre, p.Descripcion, p.TipoPregunta, p.Obligatorio, p.Opciones }, tx);
                    tx.Commit();
                    // Result carries the new brief Id back to the caller.
                    return new Transaction { State = TransactionState.Ok, Message = "Brief creado correctamente.", Result = briefId };
                }
            }, Duplicado);
        }

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>("SELECT Id, UnidadNegocioId, Nombre, Estado FROM GesBrief WHERE Id = @id", new { id });

        public Transaction ListarPreguntas<T>(long id, RequestDT request) =>
            Paginar<T>(request, @"SELECT p.Id, p.Pregunta, t.Nombre AS Tipo, p.Obligatorio FROM GesBriefPregunta p
                JOIN TipoPreguntaBrief t ON t.Id = p.TipoPreguntaBriefId WHERE p.GesBriefId = @id", new { id });

        /// <summary>
        /// Only the name changes; the active flag is handled by CambiarEstado.
        /// </summary>
        public Transaction Editar(EditarBriefViewModel model) =>
            Guardar("UPDATE GesBrief SET Nombre = @Nombre WHERE Id = @Id", new { model.Id, model.Nombre }, "Brief editado correctamente.", Duplicado);

        public Transaction CrearPregunta(CrearPreguntaEditarBriefViewModel model) =>
            Guardar(InsertarPregunta, new { model.BriefId, model.Pregunta, model.Descripcion, model.TipoPregunta, model.Obligatorio,
                Opciones = Opciones(model.ListaOpciones, model.Opcion) }, "Pregunta creada correctamente.");

        /// <summary>
        /// The aliases rename the columns to PreguntaId, BriefId and TipoPregunta, the same names
        /// EditarPregunta reads from its model.
        /// </summary>
        public Transaction ConsultarPregunta<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id AS PreguntaId, GesBriefId AS BriefId, Pregunta, Descripcion, TipoPreguntaBriefId AS TipoPregunta, Obligatorio, Opciones
                FROM GesBriefPregunta WHERE Id = @id", new { id });

        public Transaction EditarPregunta(EditarPreguntaBriefViewModel model) =>
            Guardar(@"UPDATE GesBriefPregunta SET Pregunta = @Pregunta, Descripcion = @Descripcion, TipoPreguntaBriefId = @TipoPregunta,
                Obligatorio = @Obligatorio, Opciones = @Opciones WHERE Id = @PreguntaId",
                new { model.PreguntaId, model.Pregunta, model.Descripcion, model.TipoPregunta, model.Obligatorio, Opciones = Opciones(model.ListaOpciones, model.Opcion) },
                "Pregunta editada correctamente.");

        /// <summary>
        /// Uses Guardar for the DELETE, so an id that matches no row answers 'El registro no
        /// existe.'.
        /// </summary>
        public Transaction EliminarPregunta(long id) =>
            Guardar("DELETE FROM GesBriefPregunta WHERE Id = @id", new { id }, "Pregunta eliminada correctamente.");

        /// <summary>
        /// The success message follows the requested state, activated or inactivated.
        /// </summary>
        public Transaction CambiarEstado(CambiarEstadoBriefViewModel model) =>
            Guardar("UPDATE GesBrief SET Estado = @Estado WHERE Id = @Id", new { model.Id, model.Estado },
                model.Estado ? "Brief activado correctamente." : "Brief inactivado correctamente.");
    }
}

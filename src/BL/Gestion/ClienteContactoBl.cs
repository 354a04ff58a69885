/*
 * Keeps a client's contact people. Listing builds on the Listado query, which resolves the client
 * name and the optional company name, and editing runs the Edicion statement. Creation stores only
 * the month and day of the birth date and copies the position name from Cargo. Listado and Edicion
 * are internal constants, visible to the rest of the assembly.
 */
using PPE.Utils;
using SelraVia.Areas.Gestion.Models;
using SelraVia.Areas.Gestion.Models.ClienteContacto;
using System;
using System.Globalization;

namespace BL.Gestion
{
    /// <summary>
    /// Contactos de un cliente (con o sin empresa del grupo).
    /// </summary>
    public class ClienteContactoBl : BaseBl
    {
        /// <summary>
        /// Mes indexes PostgreSQL's 1-based array, so Mes 3 gives 'Marzo' and a value outside 1–12
        /// gives NULL. The LEFT JOIN keeps contacts with no company, whose Empresa comes back null.
        /// </summary>
        internal const string Listado = @"SELECT cc.Id, concat_ws(' ', cc.PrimerNombre, cc.SegundoNombre, cc.PrimerApellido, cc.SegundoApellido) AS NombreCompleto,
            cc.Cargo, cc.Correo, cc.Celular, cc.Telefono,
            (ARRAY['Enero','Febrero','Marzo','Abril','Mayo','Junio','Julio','Agosto','Septiembre','Octubre','Noviembre','Diciembre'])[cc.Mes] AS Mes,
            CAST(cc.Dia AS text) AS Dia, cc.Estado, c.NombreComercial AS Cliente, e.NombreComercial AS Empresa
            FROM ClienteContacto cc JOIN Cliente c ON c.Id = cc.ClienteId LEFT JOIN Empresa e ON e.Id = cc.EmpresaId";

        /// <summary>
        /// The placeholders here are filled from the model's own property names in Editar, so the
        /// model must expose Id, Mes, Dia and the name and contact fields under these exact names.
        /// </summary>
        internal const string Edicion = @"UPDATE ClienteContacto SET PrimerNombre = @PrimerNombre, SegundoNombre = @SegundoNombre, PrimerApellido = @PrimerApellido,
            SegundoApellido = @SegundoApellido, Cargo = @Cargo, Correo = @Correo, Celular = @Celular, Telefono = @Telefono, Mes = @Mes, Dia = @Dia WHERE Id = @Id";

        public ClienteContactoBl(SesionModel sesion = null) : base(sesion) { }

        public Transaction ListarPorCliente<T>(long id, RequestDT request, long? empresaId) =>
            Paginar<T>(request, Listado + " WHERE cc.ClienteId = @id AND (CAST(@empresaId AS bigint) IS NULL OR cc.EmpresaId = @empresaId)", new { id, empresaId });

        /// <summary>
        /// Crea el contacto; guarda el nombre del cargo elegido y el día y mes de la fecha de nacimiento.
        /// </summary>
        public Transaction Crear(RegistroClienteContactoViewmodel model)
        {
            // The date is parsed in C# before any SQL runs, so a blank value or one not in
            // dd/MM/yyyy throws here. Only Month and Day are kept: "23/07/1985" becomes Mes 7 and
            // Dia 23, and the year is dropped.
            var nacimiento = DateTime.ParseExact(model.FechaNacimiento, "dd/MM/yyyy", CultureInfo.InvariantCulture);
            // INSERT … SELECT copies Cargo.Nombre from the Cargo row whose Id is model.Cargo into
            // the contact's Cargo column. If no Cargo row has that Id, zero rows are inserted.
            return Guardar(@"INSERT INTO ClienteContacto (ClienteId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, Correo, Celular, Telefono, Mes, Dia, Estado)
                SELECT @ClientesId, @PrimerNombre, @SegundoNombre, @PrimerApellido, @SegundoApellido, Nombre, @Correo, @Celular, @Telefono, @Mes, @Dia, @Estado
                FROM Cargo WHERE Id = @Cargo",
                new { model.ClientesId, model.PrimerNombre, model.SegundoNombre, model.PrimerApellido, model.SegundoApellido, model.Cargo, model.Correo,
                    model.Celular, model.Telefono, model.Estado, Mes = nacimiento.Month, Dia = nacimiento.Day },
                "Contacto creado correctamente.");
        }

        /// <summary>
        /// Only active contacts are listed, and ORDER BY 2 sorts by the Text column, that is first
        /// name plus first surname.
        /// </summary>
        public Transaction ListarOpciones<T>(long clienteId) =>
            ConsultarLista<T>(@"SELECT CAST(Id AS text) AS Value, concat_ws(' ', PrimerNombre, PrimerApellido) AS Text FROM ClienteContacto
                WHERE Estado AND ClienteId = @clienteId ORDER BY 2", new { clienteId });

        public Transaction Consultar<T>(long id) =>
            ConsultarUno<T>(@"SELECT Id, ClienteId, EmpresaId, PrimerNombre, SegundoNombre, PrimerApellido, SegundoApellido, Cargo, Correo, Celular, Telefono, Mes, Dia, Estado
                FROM ClienteContacto WHERE Id = @id", new { id });

        /// <summary>
        /// The model itself is the parameter object, so its property names must match the Edicion
        /// placeholders.
        /// </summary>
        public Transaction Editar(EditarEmpresaClienteContactoViewModel model) =>
            Guardar(Edicion, model, "Contacto editado correctamente.");
    }
}

-- Producción: documentos (facturas de proveedor sobre una orden de compra) enviados a revisión y su revisión.
-- Una fila por documento y usuario que lo recibe; cada usuario revisa la suya.
-- EstadoId: los de EstadoAnticipo, la lista de estados que ofrece la página: 2 pendiente (enviado), 3 aprobado, 4 rechazado.
-- FacturaProveedor (db/18) y OrdenCompra (db/16_produccion_ordenes) se cargan después: sus Id van sin llave foránea.
CREATE TABLE DocumentoEnvio (
    Id bigserial PRIMARY KEY,
    FacturaProveedorId bigint NOT NULL,
    OrdenCompraId bigint NOT NULL,
    UsuarioEnviaId bigint NOT NULL REFERENCES Usuario (Id),
    UsuarioRecibeId bigint NOT NULL REFERENCES Usuario (Id),
    FechaHoraEnvio timestamp NOT NULL DEFAULT now(),
    EstadoId bigint NOT NULL DEFAULT 2 REFERENCES EstadoAnticipo (Id),
    Observacion varchar(500),
    FechaHoraRevision timestamp
);

-- Producción: presupuestos, sus versiones, ítems (con sus asociados) e histórico.
CREATE TABLE EstadoPresupuesto (
    Id bigint PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
-- Los Id son los de SelraVia.Areas.Produccion.ProduccionCustom.EstadoPresupuesto.
INSERT INTO EstadoPresupuesto (Id, Nombre) VALUES
    (1, 'Inicial sin aprobar'), (2, 'Pendiente de aprobación'), (3, 'Pendiente de aprobación del cliente'),
    (4, 'Rechazado'), (5, 'Aprobado por el cliente'), (6, 'Rechazado por el cliente'), (7, 'En ordenación'),
    (8, 'Facturado'), (9, 'Pagado'), (10, 'Pagado parcialmente'), (11, 'Pendiente de cierre'), (12, 'Cerrado'),
    (13, 'Cierre rechazado'), (14, 'Pendiente de cancelación'), (15, 'Cancelado'), (16, 'Cancelación rechazada'),
    (17, 'Cotización sin aprobar'), (18, 'Cotización pendiente por aprobar'), (19, 'Cotización aprobada'),
    (20, 'Cotización rechazada'), (21, 'Parcialmente facturado'), (22, 'Edición total');

CREATE TABLE TipoComision (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO TipoComision (Nombre) VALUES ('Comisión sobre el valor externo'), ('Fee mensual');

-- Lo negociado con cada cliente de cada empresa (Gestion/EmpresaClienteNegociacion): régimen, comisión, facturación, plazo e impuestos.
CREATE TABLE EmpresaClienteNegociacion (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL,
    ClienteId bigint NOT NULL,
    TipoRegimenId bigint NOT NULL REFERENCES TipoRegimen (Id),
    TipoComisionId bigint NOT NULL REFERENCES TipoComision (Id),
    ValorComision real NOT NULL DEFAULT 0,
    AutoRetenedor boolean NOT NULL DEFAULT false,
    DiaCierreFacturacion int NOT NULL,
    DiasPlazo int NOT NULL,
    Impuestos bigint[] NOT NULL DEFAULT '{}',
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE Presupuesto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL,
    TipoPresupuestoId bigint NOT NULL,
    ClasificacionPresupuestoId bigint NOT NULL,
    CentroCostoId bigint NOT NULL,
    ClienteId bigint NOT NULL,
    OrdenTrabajoId bigint NOT NULL,
    TipoComisionId bigint REFERENCES TipoComision (Id),
    EstadoPresupuestoId bigint NOT NULL REFERENCES EstadoPresupuesto (Id),
    Bloqueo int NOT NULL DEFAULT 0,
    Factoring numeric(18, 2) NOT NULL DEFAULT 0,
    UsuarioId bigint NOT NULL,
    FechaHoraCreacion timestamp NOT NULL DEFAULT now()
);

-- Cada versión guarda los datos del encabezado y sus propios ítems; la vigente es la de Id mayor.
CREATE TABLE PresupuestoVersion (
    Id bigserial PRIMARY KEY,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    VersionInterna int NOT NULL,
    VersionExterna int NOT NULL,
    Referencia varchar(300) NOT NULL,
    VigenciaInicial date NOT NULL,
    VigenciaFinal date NOT NULL,
    NotaLegal varchar(2024),
    NotaAdicional varchar(2024),
    NumeroAprobacion varchar(100),
    LugarEjecucion varchar(100),
    DirigidoA varchar(100),
    IdentificadorCliente varchar(100),
    CentroCostoCliente varchar(100),
    Observaciones varchar(255),
    UsuarioId bigint NOT NULL,
    FechaHoraCreacion timestamp NOT NULL DEFAULT now(),
    UNIQUE (PresupuestoId, VersionExterna, VersionInterna)
);

CREATE TABLE PresupuestoItem (
    Id bigserial PRIMARY KEY,
    PresupuestoVersionId bigint NOT NULL REFERENCES PresupuestoVersion (Id),
    Orden int NOT NULL,
    TarifarioId bigint,
    Grupo varchar(200),
    Nombre varchar(200),
    DescripcionInterna varchar(2024),
    ProveedorId bigint,
    Dias int NOT NULL DEFAULT 1,
    Cantidad int NOT NULL DEFAULT 1,
    ValorUnitarioInterno numeric(18, 2) NOT NULL DEFAULT 0,
    ImpuestosInterno bigint[] NOT NULL DEFAULT '{}',
    Volumen real NOT NULL DEFAULT 0,
    DescripcionExterna varchar(2024),
    ValorUnitarioExterno numeric(18, 2) NOT NULL DEFAULT 0,
    ImpuestosExterno bigint[] NOT NULL DEFAULT '{}',
    Comisionable boolean NOT NULL DEFAULT true,
    Mandato boolean NOT NULL DEFAULT false,
    PorcentajeAnticipo real NOT NULL DEFAULT 0,
    OrdenCompraId bigint,
    OrdenProduccionId bigint
);

-- Costos asociados a un ítem (se suman a su costo interno).
CREATE TABLE PresupuestoItemAsociado (
    Id bigserial PRIMARY KEY,
    PresupuestoItemId bigint NOT NULL REFERENCES PresupuestoItem (Id) ON DELETE CASCADE,
    Orden int NOT NULL,
    Nombre varchar(200),
    Descripcion varchar(2024),
    ProveedorId bigint,
    Dias int NOT NULL DEFAULT 1,
    Cantidad int NOT NULL DEFAULT 1,
    ValorUnitario numeric(18, 2) NOT NULL DEFAULT 0,
    Impuestos bigint[] NOT NULL DEFAULT '{}',
    Volumen real NOT NULL DEFAULT 0,
    PorcentajeAnticipo real NOT NULL DEFAULT 0,
    OrdenCompraId bigint,
    OrdenProduccionId bigint
);

-- Valores de cada ítem y asociado: subtotal = días x cantidad x valor unitario; costo = subtotal más sus impuestos.
CREATE VIEW PresupuestoItemAsociadoValor AS
SELECT a.*,
       a.Dias * a.Cantidad * a.ValorUnitario AS SubTotal,
       a.Dias * a.Cantidad * a.ValorUnitario * (1 + COALESCE((SELECT SUM(Porcentaje) FROM Impuesto WHERE Id = ANY (a.Impuestos)), 0) / 100) AS Costo
FROM PresupuestoItemAsociado a;

CREATE VIEW PresupuestoItemValor AS
SELECT i.*,
       i.Dias * i.Cantidad * i.ValorUnitarioInterno AS SubTotalInterno,
       i.Dias * i.Cantidad * i.ValorUnitarioInterno * (1 + COALESCE((SELECT SUM(Porcentaje) FROM Impuesto WHERE Id = ANY (i.ImpuestosInterno)), 0) / 100) AS CostoInterno,
       i.Dias * i.Cantidad * i.ValorUnitarioExterno AS SubTotalExterno,
       i.Dias * i.Cantidad * i.ValorUnitarioExterno * (1 + COALESCE((SELECT SUM(Porcentaje) FROM Impuesto WHERE Id = ANY (i.ImpuestosExterno)), 0) / 100) AS CostoExterno,
       (SELECT COUNT(*) FROM PresupuestoItemAsociado a WHERE a.PresupuestoItemId = i.Id) AS CantidadAsociados,
       COALESCE((SELECT SUM(SubTotal) FROM PresupuestoItemAsociadoValor a WHERE a.PresupuestoItemId = i.Id), 0) AS SubTotalAsociados,
       COALESCE((SELECT SUM(Costo) FROM PresupuestoItemAsociadoValor a WHERE a.PresupuestoItemId = i.Id), 0) AS TotalCostoAsociados
FROM PresupuestoItem i;

-- Copia del encabezado y del estado de un presupuesto tras cada cambio.
CREATE TABLE PresupuestoHistorico (
    Id bigserial PRIMARY KEY,
    PresupuestoId bigint NOT NULL REFERENCES Presupuesto (Id),
    VersionInterna int NOT NULL,
    VersionExterna int NOT NULL,
    Referencia varchar(300) NOT NULL,
    VigenciaInicial date NOT NULL,
    VigenciaFinal date NOT NULL,
    NotaAdicional varchar(2024),
    NumeroAprobacion varchar(100),
    LugarEjecucion varchar(100),
    DirigidoA varchar(100),
    Observaciones varchar(255),
    EstadoPresupuestoId bigint NOT NULL REFERENCES EstadoPresupuesto (Id),
    UsuarioId bigint NOT NULL,
    FechaHora timestamp NOT NULL DEFAULT now()
);

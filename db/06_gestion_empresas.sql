-- Gestión: empresas del grupo y sus unidades de negocio.
-- Aquí solo lo que Tráfico lee, por si las empresas (issue 6) aún no están.
CREATE TABLE IF NOT EXISTS Empresa (
    Id bigserial PRIMARY KEY,
    NombreComercial varchar(100) NOT NULL,
    LogoPath varchar(300),
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE UnidadNegocio (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UnidadNegocio_Nombre ON UnidadNegocio (EmpresaId, lower(Nombre));

-- Tipos y clasificaciones de presupuesto que usa cada empresa, y sus centros de costo.
-- Los Id de TipoPresupuesto son los de ProduccionCustom.TipoPresupuesto.
CREATE TABLE TipoPresupuesto (
    Id bigint PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO TipoPresupuesto (Id, Nombre) VALUES (1, 'Cotización'), (2, 'Cargo agencia'), (3, 'Presupuesto');
CREATE TABLE ClasificacionPresupuesto (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL
);
INSERT INTO ClasificacionPresupuesto (Nombre) VALUES ('Producción'), ('Medios'), ('Digital');
CREATE TABLE EmpresaPresupuestoTipo (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    PresupuestoTipoId bigint NOT NULL REFERENCES TipoPresupuesto (Id),
    UNIQUE (EmpresaId, PresupuestoTipoId)
);
CREATE TABLE EmpresaPresupuestoClasificacion (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    PresupuestoClasificacionId bigint NOT NULL REFERENCES ClasificacionPresupuesto (Id),
    UNIQUE (EmpresaId, PresupuestoClasificacionId)
);
CREATE TABLE EmpresaCentroCosto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EmpresaCentroCosto_Nombre ON EmpresaCentroCosto (EmpresaId, lower(Nombre));
CREATE TABLE EmpresaImpuesto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ImpuestoId bigint NOT NULL REFERENCES Impuesto (Id),
    PeriocidadId bigint NOT NULL,
    Valor varchar(100) NOT NULL,
    FechaVencimiento date NOT NULL,
    CorreoNotificacion varchar(100),
    Estado boolean NOT NULL DEFAULT true
);

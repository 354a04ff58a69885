-- Parametrización: catálogos que las otras áreas eligen.
CREATE TABLE Pais (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Moneda varchar(45) NOT NULL,
    SimboloMonetario varchar(3) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Pais_Nombre ON Pais (lower(Nombre));

CREATE TABLE Departamento (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Departamento_Nombre ON Departamento (PaisId, lower(Nombre));

CREATE TABLE Ciudad (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    DepartamentoId bigint NOT NULL REFERENCES Departamento (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Ciudad_Nombre ON Ciudad (DepartamentoId, lower(Nombre));

-- Catálogos de nombre y estado (BL.CatalogoBl).
CREATE TABLE TipoAnticipo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoAnticipo_Nombre ON TipoAnticipo (lower(Nombre));
CREATE TABLE TipoCredito (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoCredito_Nombre ON TipoCredito (lower(Nombre));
CREATE TABLE TipoDocumento (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoDocumento_Nombre ON TipoDocumento (lower(Nombre));
CREATE TABLE TipoDocumentoLegalCliente (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoDocumentoLegalCliente_Nombre ON TipoDocumentoLegalCliente (lower(Nombre));
CREATE TABLE TipoDocumentoLegalEmpleado (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoDocumentoLegalEmpleado_Nombre ON TipoDocumentoLegalEmpleado (lower(Nombre));
CREATE TABLE TipoDocumentoLegalEmpresa (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoDocumentoLegalEmpresa_Nombre ON TipoDocumentoLegalEmpresa (lower(Nombre));
CREATE TABLE TipoDocumentoLegalProveedor (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoDocumentoLegalProveedor_Nombre ON TipoDocumentoLegalProveedor (lower(Nombre));
CREATE TABLE TipoNovedadEmpleado (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoNovedadEmpleado_Nombre ON TipoNovedadEmpleado (lower(Nombre));
CREATE TABLE TipoPago (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoPago_Nombre ON TipoPago (lower(Nombre));
CREATE TABLE TipoPreguntaBrief (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoPreguntaBrief_Nombre ON TipoPreguntaBrief (lower(Nombre));
CREATE TABLE TipoProductoBanco (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoProductoBanco_Nombre ON TipoProductoBanco (lower(Nombre));
CREATE TABLE TipoRangoCantidad (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoRangoCantidad_Nombre ON TipoRangoCantidad (lower(Nombre));
CREATE TABLE TipoRegimen (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoRegimen_Nombre ON TipoRegimen (lower(Nombre));
CREATE TABLE TipoReserva (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoReserva_Nombre ON TipoReserva (lower(Nombre));
CREATE TABLE ProveedorServicio (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ProveedorServicio_Nombre ON ProveedorServicio (lower(Nombre));
CREATE TABLE TipoImpuesto (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Sigla varchar(10) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoImpuesto_Nombre ON TipoImpuesto (lower(Nombre));
CREATE TABLE CategoriaActividad (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX CategoriaActividad_Nombre ON CategoriaActividad (lower(Nombre));

-- Catálogos por país o categoría.
CREATE TABLE TipoContrato (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoContrato_Nombre ON TipoContrato (PaisId, lower(Nombre));
CREATE TABLE TipoDocumentoLegal (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    ParPaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoDocumentoLegal_Nombre ON TipoDocumentoLegal (ParPaisId, lower(Nombre));
CREATE TABLE EntidadCesantia (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EntidadCesantia_Nombre ON EntidadCesantia (PaisId, lower(Nombre));
CREATE TABLE EntidadPension (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    ParPaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EntidadPension_Nombre ON EntidadPension (ParPaisId, lower(Nombre));
CREATE TABLE EntidadSalud (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    ParPaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EntidadSalud_Nombre ON EntidadSalud (ParPaisId, lower(Nombre));
CREATE TABLE ARL (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ARL_Nombre ON ARL (PaisId, lower(Nombre));
CREATE TABLE CajaCompensacion (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX CajaCompensacion_Nombre ON CajaCompensacion (PaisId, lower(Nombre));
CREATE TABLE TipoActividad (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    CategoriaId bigint NOT NULL REFERENCES CategoriaActividad (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoActividad_Nombre ON TipoActividad (CategoriaId, lower(Nombre));

CREATE TABLE TipoSalarioMinimo (
    Id bigserial PRIMARY KEY,
    Ano integer NOT NULL UNIQUE,
    Valor numeric(18, 2) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE TipoDocumentoFacturacion (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Sigla varchar(10) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoDocumentoFacturacion_Nombre ON TipoDocumentoFacturacion (lower(Nombre));

CREATE TABLE SalarioIntegral (
    Id bigserial PRIMARY KEY,
    Periodo date NOT NULL UNIQUE,
    Valor double precision NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE MonetizacionSalarial (
    Id bigserial PRIMARY KEY,
    FechaInicial date NOT NULL,
    FechaFinal date NOT NULL,
    Valor double precision NOT NULL,
    Resolucion bigint NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE Impuesto (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    TipoImpuestoId bigint NOT NULL REFERENCES TipoImpuesto (Id),
    Porcentaje real NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Impuesto_Nombre ON Impuesto (PaisId, lower(Nombre));

-- Registros únicos de configuración.
CREATE TABLE HorarioLaboral (
    Id integer PRIMARY KEY,
    Dias text NOT NULL,
    TotalDias integer NOT NULL,
    TotalHoras real NOT NULL,
    BloqueoHorasHombre boolean NOT NULL
);
INSERT INTO HorarioLaboral VALUES (1, '[1,2,3,4,5]', 5, 8, false);

CREATE TABLE ConfigSoftware (
    Id integer PRIMARY KEY,
    Empresas integer NOT NULL,
    Usuarios integer NOT NULL
);
INSERT INTO ConfigSoftware VALUES (1, 5, 50);

-- Catálogos sin página propia.
INSERT INTO TipoImpuesto (Nombre, Sigla) VALUES
    ('Impuesto al valor agregado', 'IVA'), ('Retención en la fuente', 'RTE'), ('Retención de IVA', 'RIVA'), ('Retención de ICA', 'RICA');
INSERT INTO CategoriaActividad (Nombre) VALUES ('Administrativa'), ('Comercial'), ('Creativa'), ('Producción');

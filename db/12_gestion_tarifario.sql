-- Gestión: tarifario de cada empresa (grupos, subgrupos e ítems con su impuesto), grupos tarifarios y tarifas
-- de clientes, y el presupuesto general con sus grupos e ítems.

CREATE TABLE TarifarioGrupo (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Nombre varchar(100) NOT NULL
);
CREATE UNIQUE INDEX TarifarioGrupo_Nombre ON TarifarioGrupo (EmpresaId, lower(Nombre));

CREATE TABLE TarifarioSubGrupo (
    Id bigserial PRIMARY KEY,
    GrupoId bigint NOT NULL REFERENCES TarifarioGrupo (Id),
    Nombre varchar(100) NOT NULL
);
CREATE UNIQUE INDEX TarifarioSubGrupo_Nombre ON TarifarioSubGrupo (GrupoId, lower(Nombre));

CREATE TABLE TarifarioItem (
    Id bigserial PRIMARY KEY,
    SubGrupoId bigint NOT NULL REFERENCES TarifarioSubGrupo (Id),
    Nombre varchar(200) NOT NULL,
    Tarifa varchar(100) NOT NULL,
    ImpuestoId bigint NOT NULL REFERENCES Impuesto (Id),
    Valor varchar(100),
    Volumen varchar(100) NOT NULL,
    DescuentosAdicionales varchar(200) NOT NULL
);
CREATE UNIQUE INDEX TarifarioItem_Nombre ON TarifarioItem (SubGrupoId, lower(Nombre));

-- Tarifas de los proveedores de un ítem por rango de cantidad; con cliente, la tarifa externa pactada para él.
CREATE TABLE TarifarioItemProveedor (
    Id bigserial PRIMARY KEY,
    TarifarioItemId bigint NOT NULL REFERENCES TarifarioItem (Id),
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    ClienteId bigint REFERENCES Cliente (Id),
    Minimo bigint NOT NULL,
    Maximo bigint NOT NULL,
    Valor double precision NOT NULL,
    Volumen real NOT NULL DEFAULT 0
);

-- Grupos tarifarios de los clientes.
CREATE TABLE ClienteGrupoTarifario (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ClienteGrupoTarifario_Nombre ON ClienteGrupoTarifario (lower(Nombre));

-- Grupos e ítems del presupuesto general.
CREATE TABLE PresupuestoGeneralGrupo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Tipo varchar(45) NOT NULL
);
CREATE UNIQUE INDEX PresupuestoGeneralGrupo_Nombre ON PresupuestoGeneralGrupo (lower(Nombre));

CREATE TABLE PresupuestoGeneralItem (
    Id bigserial PRIMARY KEY,
    GrupoId bigint NOT NULL REFERENCES PresupuestoGeneralGrupo (Id),
    Nombre varchar(45) NOT NULL
);
CREATE UNIQUE INDEX PresupuestoGeneralItem_Nombre ON PresupuestoGeneralItem (GrupoId, lower(Nombre));

-- Tarifas de cada cliente, en un grupo tarifario.
CREATE TABLE ClienteTarifario (
    Id bigserial PRIMARY KEY,
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    Nombre varchar(100) NOT NULL,
    Tarifa numeric(18,3) NOT NULL,
    GrupoTarifarioId bigint NOT NULL REFERENCES ClienteGrupoTarifario (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ClienteTarifario_Nombre ON ClienteTarifario (ClienteId, lower(Nombre));

-- Tarifas de los clientes de una empresa.
CREATE TABLE EmpresaClienteTarifario (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    Nombre varchar(100) NOT NULL,
    Tarifa integer NOT NULL
);
CREATE UNIQUE INDEX EmpresaClienteTarifario_Nombre ON EmpresaClienteTarifario (EmpresaId, ClienteId, lower(Nombre));

-- Presupuesto general de una empresa por año: sus ítems con el valor mes, el porcentaje de cada ítem por empresa
-- y unidad de negocio, y lo alimentado mes a mes (valores reales y metas).
CREATE TABLE PresupuestoGeneral (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Anio integer NOT NULL
);
CREATE UNIQUE INDEX PresupuestoGeneral_Anio ON PresupuestoGeneral (EmpresaId, Anio);

CREATE TABLE PresupuestoGeneralDetalle (
    PresupuestoGeneralId bigint NOT NULL REFERENCES PresupuestoGeneral (Id),
    ItemId bigint NOT NULL REFERENCES PresupuestoGeneralItem (Id),
    ValorMes numeric(18,2) NOT NULL DEFAULT 0,
    PRIMARY KEY (PresupuestoGeneralId, ItemId)
);

CREATE TABLE PresupuestoGeneralPorcentaje (
    Id bigserial PRIMARY KEY,
    PresupuestoGeneralId bigint NOT NULL,
    ItemId bigint NOT NULL,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    UnidadNegocioId bigint REFERENCES UnidadNegocio (Id),
    Porcentaje real NOT NULL,
    FOREIGN KEY (PresupuestoGeneralId, ItemId) REFERENCES PresupuestoGeneralDetalle (PresupuestoGeneralId, ItemId) ON DELETE CASCADE
);

CREATE TABLE PresupuestoGeneralAlimentacion (
    PresupuestoGeneralId bigint NOT NULL,
    ItemId bigint NOT NULL,
    Mes integer NOT NULL CHECK (Mes BETWEEN 1 AND 12),
    Meta boolean NOT NULL,
    Valor numeric(18,2) NOT NULL,
    PRIMARY KEY (PresupuestoGeneralId, ItemId, Mes, Meta),
    FOREIGN KEY (PresupuestoGeneralId, ItemId) REFERENCES PresupuestoGeneralDetalle (PresupuestoGeneralId, ItemId) ON DELETE CASCADE
);

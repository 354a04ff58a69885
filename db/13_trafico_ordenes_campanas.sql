-- Tráfico: campañas de un cliente en una empresa y las órdenes de trabajo asociadas a ellas.
CREATE TABLE Campana (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    Nombre varchar(200) NOT NULL,
    Estado boolean NOT NULL DEFAULT true,
    FechaCreacion timestamp NOT NULL DEFAULT now()
);
CREATE UNIQUE INDEX Campana_Nombre ON Campana (EmpresaId, ClienteId, lower(Nombre));

CREATE TABLE CampanaOrdenTrabajo (
    Id bigserial PRIMARY KEY,
    CampanaId bigint NOT NULL REFERENCES Campana (Id),
    OrdenTrabajoId bigint NOT NULL REFERENCES OrdenTrabajo (Id),
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    FechaCreacion timestamp NOT NULL DEFAULT now()
);
CREATE UNIQUE INDEX CampanaOrdenTrabajo_Unica ON CampanaOrdenTrabajo (CampanaId, OrdenTrabajoId);

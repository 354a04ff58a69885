-- Gestión: empresas del grupo y su estructura (unidades de negocio).
CREATE TABLE Empresa (
    Id bigserial PRIMARY KEY,
    NombreComercial varchar(125) NOT NULL,
    RazonSocial varchar(125) NOT NULL,
    Nit varchar(25) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    DepartamentoId bigint NOT NULL REFERENCES Departamento (Id),
    CiudadId bigint NOT NULL REFERENCES Ciudad (Id),
    Direccion varchar(125) NOT NULL,
    Telefono varchar(100) NOT NULL,
    Correo varchar(100) NOT NULL,
    NotaLegalGeneral varchar(2024),
    NotaLegalOC varchar(2024),
    NotaLegalOP varchar(2024),
    Volumen boolean NOT NULL DEFAULT false,
    FechaAniversario date NOT NULL,
    CajaCompensacionId bigint NOT NULL REFERENCES CajaCompensacion (Id),
    LogoPath varchar(500),
    RepresentanteLegalId bigint REFERENCES Persona (Id),
    SuplenteRepresentanteLegalId bigint REFERENCES Persona (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Empresa_Nit ON Empresa (lower(Nit));

CREATE TABLE UnidadNegocio (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UnidadNegocio_Nombre ON UnidadNegocio (EmpresaId, lower(Nombre));

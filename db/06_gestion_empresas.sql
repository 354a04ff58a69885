-- Gestión: empresas del grupo y su estructura (unidades de negocio, áreas, cargos).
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

CREATE TABLE EmpresaDirector (
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    PersonaId bigint NOT NULL REFERENCES Persona (Id),
    PRIMARY KEY (EmpresaId, PersonaId)
);

CREATE TABLE EmpresaRedSocial (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Nombre varchar(150) NOT NULL,
    Url varchar(150) NOT NULL,
    LogoPath varchar(500)
);

CREATE TABLE UnidadNegocio (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UnidadNegocio_Nombre ON UnidadNegocio (EmpresaId, lower(Nombre));

CREATE TABLE Area (
    Id bigserial PRIMARY KEY,
    UnidadNegocioId bigint NOT NULL REFERENCES UnidadNegocio (Id),
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Area_Nombre ON Area (UnidadNegocioId, lower(Nombre));

CREATE TABLE Cargo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Descripcion varchar(255) NOT NULL,
    RolId bigint NOT NULL REFERENCES Rol (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Cargo_Nombre ON Cargo (lower(Nombre));

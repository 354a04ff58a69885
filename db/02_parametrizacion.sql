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

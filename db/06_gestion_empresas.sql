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

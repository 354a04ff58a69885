-- Gestión: usuarios y sus asignaciones (directores, empresas, clientes).
-- Director de un usuario.
CREATE TABLE UsuarioDirector (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    UsuarioDirectorId bigint NOT NULL REFERENCES Usuario (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioDirector_Usuario_Director ON UsuarioDirector (UsuarioId, UsuarioDirectorId);

-- Empresas de un usuario.
CREATE TABLE UsuarioEmpresa (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Defecto boolean NOT NULL DEFAULT false,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioEmpresa_Usuario_Empresa ON UsuarioEmpresa (UsuarioId, EmpresaId);

-- Clientes (y sus productos) de un usuario.
CREATE TABLE UsuarioCliente (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    ClienteId bigint NOT NULL,
    ProductoId bigint NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioCliente_Usuario_Producto ON UsuarioCliente (UsuarioId, ProductoId);

-- Gestión: personas, usuarios, sus asignaciones (directores, empresas, clientes), permisos propios y jerarquías de aprobación.

-- Catálogos fijos de la persona (sin página propia).
CREATE TABLE Sexo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE TABLE EstadoCivil (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE TABLE RH (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO Sexo (Nombre) VALUES ('Femenino'), ('Masculino');
INSERT INTO EstadoCivil (Nombre) VALUES ('Soltero(a)'), ('Casado(a)'), ('Unión libre'), ('Separado(a)'), ('Viudo(a)');
INSERT INTO RH (Nombre) VALUES ('O+'), ('O-'), ('A+'), ('A-'), ('B+'), ('B-'), ('AB+'), ('AB-');

ALTER TABLE Persona
    ADD COLUMN IF NOT EXISTS SegundoNombre varchar(45),
    ADD COLUMN IF NOT EXISTS SegundoApellido varchar(45),
    ADD COLUMN IF NOT EXISTS TipoDocumentoId bigint REFERENCES TipoDocumento (Id),
    ADD COLUMN IF NOT EXISTS Documento varchar(25),
    ADD COLUMN IF NOT EXISTS SexoId bigint REFERENCES Sexo (Id),
    ADD COLUMN IF NOT EXISTS Correo varchar(100),
    ADD COLUMN IF NOT EXISTS FechaNacimiento date,
    ADD COLUMN IF NOT EXISTS EstadoCivilId bigint REFERENCES EstadoCivil (Id),
    ADD COLUMN IF NOT EXISTS RHId bigint REFERENCES RH (Id),
    ADD COLUMN IF NOT EXISTS Direcciones varchar(200),
    ADD COLUMN IF NOT EXISTS Telefonos varchar(200),
    ADD COLUMN IF NOT EXISTS Celulares varchar(200),
    ADD COLUMN IF NOT EXISTS Foto text,
    ADD COLUMN IF NOT EXISTS Estado boolean NOT NULL DEFAULT true;
CREATE UNIQUE INDEX Persona_Documento ON Persona (Documento);
-- El administrador sembrado (01_seguridad.sql) recibe los correos de las aprobaciones (carpeta de recogida).
UPDATE Persona SET Correo = 'admin@selravia.co' WHERE Id = 1;

ALTER TABLE Usuario
    ADD COLUMN IF NOT EXISTS EsDirector boolean NOT NULL DEFAULT false,
    ADD COLUMN IF NOT EXISTS HorasHombre boolean NOT NULL DEFAULT false;

-- Permisos propios de un usuario (se suman a los de su rol al iniciar sesión).
CREATE TABLE UsuarioPermiso (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    PermisoId bigint NOT NULL REFERENCES Permiso (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioPermiso_Usuario_Permiso ON UsuarioPermiso (UsuarioId, PermisoId);

-- Director de un usuario.
CREATE TABLE UsuarioDirector (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    UsuarioDirectorId bigint NOT NULL REFERENCES Usuario (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioDirector_Usuario_Director ON UsuarioDirector (UsuarioId, UsuarioDirectorId);

-- Usuarios asignados a un usuario en un departamento de tráfico.
CREATE TABLE UsuarioAsignado (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    UsuarioAsignadoId bigint NOT NULL REFERENCES Usuario (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioAsignado_Unico ON UsuarioAsignado (UsuarioId, DepartamentoTraficoId, UsuarioAsignadoId);

-- Empresas de un usuario (la de por defecto es con la que inicia sesión).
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

-- Contactos personales de cada usuario.
CREATE TABLE ContactoPersonal (
    Id serial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    PrimerNombre varchar(100) NOT NULL,
    SegundoNombre varchar(100),
    PrimerApellido varchar(100) NOT NULL,
    SegundoApellido varchar(100),
    Cargo varchar(100) NOT NULL,
    CorreoElectronico varchar(100) NOT NULL,
    Telefono varchar(15),
    Celular varchar(15),
    FechaCumpleanos date,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ContactoPersonal_Correo ON ContactoPersonal (UsuarioId, lower(CorreoElectronico));

-- Unidades de negocio de un usuario (la de por defecto es con la que inicia sesión).
CREATE TABLE UsuarioUnidad (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    UnidadNegocioId bigint NOT NULL REFERENCES UnidadNegocio (Id),
    Defecto boolean NOT NULL DEFAULT false,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioUnidad_Usuario_Unidad ON UsuarioUnidad (UsuarioId, UnidadNegocioId);

-- Departamentos de tráfico de un usuario y los que tiene a cargo (responsable).
CREATE TABLE UsuarioDepartamento (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioDepartamento_Unico ON UsuarioDepartamento (UsuarioId, DepartamentoTraficoId);
CREATE TABLE UsuarioResponsable (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX UsuarioResponsable_Unico ON UsuarioResponsable (UsuarioId, DepartamentoTraficoId);

-- Jerarquías de aprobación: por tipo (GestionCustom.JerarquiaAprobacionTipo) y empresa (y, si se da, cliente y centro de costo),
-- grupos en orden, cada uno con sus usuarios.
CREATE TABLE JerarquiaAprobacion (
    Id bigserial PRIMARY KEY,
    JerarquiaAprobacionTipoId int NOT NULL,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ClienteId bigint,
    CentroCostoId bigint REFERENCES EmpresaCentroCosto (Id),
    PorcentajeRentabilidad real,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX JerarquiaAprobacion_Unica ON JerarquiaAprobacion (JerarquiaAprobacionTipoId, EmpresaId, COALESCE(ClienteId, 0), COALESCE(CentroCostoId, 0));
CREATE TABLE JerarquiaAprobacionGrupo (
    Id bigserial PRIMARY KEY,
    JerarquiaAprobacionId bigint NOT NULL REFERENCES JerarquiaAprobacion (Id) ON DELETE CASCADE,
    Orden int NOT NULL,
    Grupo varchar(100) NOT NULL,
    PosicionRentabilidadId int
);
CREATE TABLE JerarquiaAprobacionGrupoUsuario (
    JerarquiaAprobacionGrupoId bigint NOT NULL REFERENCES JerarquiaAprobacionGrupo (Id) ON DELETE CASCADE,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    PRIMARY KEY (JerarquiaAprobacionGrupoId, UsuarioId)
);

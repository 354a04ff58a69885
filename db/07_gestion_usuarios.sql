-- Gestión: personas, usuarios, sus asignaciones, permisos propios y jerarquías de aprobación.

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

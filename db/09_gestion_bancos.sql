-- Gestión: bancos, las empresas que trabajan con ellos, sus productos, contactos y libros.
-- Archivos (imágenes) guardados en la base: SelraVia.Helpers.ArchivoModel.
CREATE TABLE Archivo (
    Id bigserial PRIMARY KEY,
    Nombre varchar(255) NOT NULL,
    TipoContenido varchar(100) NOT NULL,
    Contenido bytea NOT NULL,
    Extension varchar(20)
);

-- Bancos (Gestion/Banco).
CREATE TABLE Banco (
    Id bigserial PRIMARY KEY,
    NombreComercial varchar(30) NOT NULL,
    RazonSocial varchar(30) NOT NULL,
    Nit varchar(20) NOT NULL,
    FechaAniversario date NOT NULL,
    ParPaisId bigint NOT NULL REFERENCES Pais (Id),
    ParDepartamentoId bigint NOT NULL REFERENCES Departamento (Id),
    ParCiudadId bigint NOT NULL REFERENCES Ciudad (Id),
    Direccion varchar(100) NOT NULL,
    Telefono varchar(100) NOT NULL,
    Celular varchar(100) NOT NULL,
    Correo varchar(100) NOT NULL,
    CorreoGerente varchar(100) NOT NULL,
    LogoId bigint NOT NULL REFERENCES Archivo (Id),
    ImagenBienvenidaId bigint NOT NULL REFERENCES Archivo (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Banco_Nit ON Banco (Nit);

-- Empresas que trabajan con cada banco (Gestion/BancoEmpresas).
CREATE TABLE BancoEmpresa (
    Id bigserial PRIMARY KEY,
    BancoId bigint NOT NULL REFERENCES Banco (Id),
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX BancoEmpresa_Empresa ON BancoEmpresa (BancoId, EmpresaId);

-- Productos (cuentas) de cada empresa en un banco (Gestion/EmpresaBancoProducto).
CREATE TABLE EmpresaBancoProducto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    BancoId bigint NOT NULL REFERENCES Banco (Id),
    NumeroCuenta varchar(45) NOT NULL,
    Nombre varchar(100) NOT NULL,
    TipoId bigint NOT NULL REFERENCES TipoProductoBanco (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EmpresaBancoProducto_Cuenta ON EmpresaBancoProducto (BancoId, NumeroCuenta);

-- Contactos de cada empresa en un banco (Gestion/EmpresaBancoContacto).
CREATE TABLE EmpresaBancoContacto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    BancoId bigint NOT NULL REFERENCES Banco (Id),
    PrimerNombre varchar(45) NOT NULL,
    SegundoNombre varchar(45),
    PrimerApellido varchar(45) NOT NULL,
    SegundoApellido varchar(45),
    Area varchar(45) NOT NULL,
    Cargo varchar(45) NOT NULL,
    Telefonos varchar(500),
    Celulares varchar(500),
    Correo varchar(100),
    FechaNacimiento date
);

-- Libro de cada empresa en un banco (Gestion/EmpresaBancoLibro): movimientos de cuenta de ahorros (a favor de, marca) o corriente (transferencia, motivo).
CREATE TABLE EmpresaBancoLibro (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    BancoId bigint NOT NULL REFERENCES Banco (Id),
    TipoId bigint NOT NULL REFERENCES TipoProductoBanco (Id),
    AFavorDe varchar(100),
    Marca bigint,
    Transferencia varchar(100),
    Motivo varchar(500),
    Valor numeric(18, 2) NOT NULL,
    RetiradoPor varchar(100),
    FechaRetiro date
);

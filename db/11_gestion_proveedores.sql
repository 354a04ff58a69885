-- Gestión: proveedores, sus empresas, servicios, contactos, documentos legales y tarifas.

CREATE TABLE Proveedor (
    Id bigserial PRIMARY KEY,
    NombreComercial varchar(200) NOT NULL,
    NombreLegal varchar(200) NOT NULL,
    Nit varchar(20) NOT NULL,
    ParPaisId bigint NOT NULL REFERENCES Pais (Id),
    ParDepartamentoId bigint NOT NULL REFERENCES Departamento (Id),
    ParCiudadId bigint NOT NULL REFERENCES Ciudad (Id),
    Direccion varchar(100) NOT NULL,
    Telefono varchar(100) NOT NULL,
    Correo varchar(100) NOT NULL,
    FechaConstitucion varchar(20) NOT NULL,
    CorreoGerente varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Proveedor_Nit ON Proveedor (Nit);

-- Proveedores de cada empresa, con su día de pago.
CREATE TABLE EmpresaProveedor (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    DiaPago integer NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EmpresaProveedor_Empresa ON EmpresaProveedor (EmpresaId, ProveedorId);

-- Servicios (Parametrización) que presta cada proveedor.
CREATE TABLE ProveedorServicioAsociacion (
    Id bigserial PRIMARY KEY,
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    ProveedorServicioId bigint NOT NULL REFERENCES ProveedorServicio (Id)
);
CREATE UNIQUE INDEX ProveedorServicioAsociacion_Servicio ON ProveedorServicioAsociacion (ProveedorId, ProveedorServicioId);

CREATE TABLE ProveedorContacto (
    Id bigserial PRIMARY KEY,
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    PrimerNombre varchar(100) NOT NULL,
    SegundoNombre varchar(100),
    PrimerApellido varchar(100) NOT NULL,
    SegundoApellido varchar(100),
    Cargo varchar(100) NOT NULL,
    Correo varchar(100) NOT NULL,
    Telefono varchar(15) NOT NULL,
    Celular varchar(15) NOT NULL,
    FechaNacimiento date NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ProveedorContacto_Correo ON ProveedorContacto (ProveedorId, lower(Correo));

CREATE TABLE ProveedorGrupoTarifario (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ProveedorGrupoTarifario_Nombre ON ProveedorGrupoTarifario (lower(Nombre));

CREATE TABLE ProveedorItemTarifario (
    Id bigserial PRIMARY KEY,
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    Nombre varchar(100) NOT NULL,
    GrupoTarifarioId bigint NOT NULL REFERENCES ProveedorGrupoTarifario (Id),
    ValorUnitario bigint NOT NULL,
    RangoCantidadId bigint REFERENCES TipoRangoCantidad (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ProveedorItemTarifario_Nombre ON ProveedorItemTarifario (ProveedorId, lower(Nombre));

-- Contactos del proveedor en una empresa.
CREATE TABLE EmpresaProveedorContacto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    PrimerNombre varchar(100) NOT NULL,
    SegundoNombre varchar(100),
    PrimerApellido varchar(100) NOT NULL,
    SegundoApellido varchar(100),
    Cargo varchar(100),
    Areas varchar(100),
    Email varchar(100),
    MesId integer NOT NULL,
    Dia integer NOT NULL,
    Telefonos varchar(500),
    Celulares varchar(500)
);

-- Documentos legales del proveedor (por tipo de documento legal de su país) y de él en una empresa;
-- el archivo queda bajo UploadsPathBase, en la Ruta relativa a esa carpeta.
CREATE TABLE ProveedorDocumentoLegal (
    Id bigserial PRIMARY KEY,
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    TipoDocumentoLegalId bigint NOT NULL REFERENCES TipoDocumentoLegal (Id),
    Nombre varchar(255) NOT NULL,
    TipoContenido varchar(100) NOT NULL,
    Extension varchar(20),
    Ruta varchar(300) NOT NULL,
    Fecha timestamp NOT NULL DEFAULT now()
);
CREATE TABLE EmpresaProveedorDocumentoLegal (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ProveedorId bigint NOT NULL REFERENCES Proveedor (Id),
    NombreDocumentoLegal varchar(100),
    Nombre varchar(255) NOT NULL,
    TipoContenido varchar(100) NOT NULL,
    Extension varchar(20),
    Ruta varchar(300) NOT NULL,
    Fecha timestamp NOT NULL DEFAULT now()
);

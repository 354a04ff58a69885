-- Gestión: empresas del grupo y su estructura (unidades de negocio, áreas, cargos).
-- El formulario de la empresa exige sus datos; la tabla solo el nombre, para que otras pruebas preparen empresas con SQL.
CREATE TABLE Empresa (
    Id bigserial PRIMARY KEY,
    NombreComercial varchar(125) NOT NULL,
    RazonSocial varchar(125),
    Nit varchar(25),
    PaisId bigint REFERENCES Pais (Id),
    DepartamentoId bigint REFERENCES Departamento (Id),
    CiudadId bigint REFERENCES Ciudad (Id),
    Direccion varchar(125),
    Telefono varchar(100),
    Correo varchar(100),
    NotaLegalGeneral varchar(2024),
    NotaLegalOC varchar(2024),
    NotaLegalOP varchar(2024),
    Volumen boolean NOT NULL DEFAULT false,
    FechaAniversario date,
    CajaCompensacionId bigint REFERENCES CajaCompensacion (Id),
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

CREATE TABLE EmpresaCentroCosto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EmpresaCentroCosto_Nombre ON EmpresaCentroCosto (EmpresaId, lower(Nombre));

-- Tipos y clasificaciones de presupuesto (sin página propia) y los que usa cada empresa.
-- Los Id de TipoPresupuesto son los de ProduccionCustom.TipoPresupuesto.
CREATE TABLE TipoPresupuesto (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO TipoPresupuesto (Nombre) VALUES ('Cotización'), ('Cargo agencia'), ('Presupuesto');
CREATE TABLE ClasificacionPresupuesto (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO ClasificacionPresupuesto (Nombre) VALUES ('Cliente'), ('Interno'), ('Nuevo negocio');

CREATE TABLE EmpresaPresupuestoTipo (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    TipoPresupuestoId bigint NOT NULL REFERENCES TipoPresupuesto (Id)
);
CREATE UNIQUE INDEX EmpresaPresupuestoTipo_Tipo ON EmpresaPresupuestoTipo (EmpresaId, TipoPresupuestoId);
CREATE TABLE EmpresaPresupuestoClasificacion (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ClasificacionPresupuestoId bigint NOT NULL REFERENCES ClasificacionPresupuesto (Id)
);
CREATE UNIQUE INDEX EmpresaPresupuestoClasificacion_Clasificacion ON EmpresaPresupuestoClasificacion (EmpresaId, ClasificacionPresupuestoId);

-- Departamentos de tráfico (las solicitudes de Tráfico los eligen).
CREATE TABLE DepartamentoTrafico (
    Id bigserial PRIMARY KEY,
    Nombre varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX DepartamentoTrafico_Nombre ON DepartamentoTrafico (lower(Nombre));

-- Tipos de tarea, de solicitud administrativa y de actividad de horas hombre de cada departamento de tráfico.
CREATE TABLE TipoTareaTrafico (
    Id bigserial PRIMARY KEY,
    Nombre varchar(300) NOT NULL,
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoTareaTrafico_Nombre ON TipoTareaTrafico (DepartamentoTraficoId, lower(Nombre));
CREATE TABLE TipoSolicitudAdministrativa (
    Id bigserial PRIMARY KEY,
    Nombre varchar(300) NOT NULL,
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoSolicitudAdministrativa_Nombre ON TipoSolicitudAdministrativa (DepartamentoTraficoId, lower(Nombre));
CREATE TABLE TipoActividadHoraHombre (
    Id bigserial PRIMARY KEY,
    DepartamentoTraficoId bigint NOT NULL REFERENCES DepartamentoTrafico (Id),
    TipoActividadId bigint NOT NULL REFERENCES TipoActividad (Id),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX TipoActividadHoraHombre_Unico ON TipoActividadHoraHombre (DepartamentoTraficoId, TipoActividadId);

-- Documentos legales de la empresa: el archivo queda bajo UploadsPathBase (Ruta relativa a esa carpeta).
CREATE TABLE EmpresaDocumentoLegal (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    TipoDocumentoLegalEmpresaId bigint NOT NULL REFERENCES TipoDocumentoLegalEmpresa (Id),
    Nombre varchar(100),
    FechaVencimiento date NOT NULL,
    Correos text[] NOT NULL,
    ArchivoNombre varchar(255) NOT NULL,
    ArchivoTipo varchar(100),
    ArchivoRuta varchar(500) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

-- Impuestos de la empresa, con la periodicidad de su pago y los correos a los que se avisa su vencimiento.
CREATE TABLE ImpuestoPeriocidadPago (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO ImpuestoPeriocidadPago (Nombre) VALUES ('Mensual'), ('Bimestral'), ('Trimestral'), ('Cuatrimestral'), ('Semestral'), ('Anual');
CREATE TABLE EmpresaImpuesto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ImpuestoId bigint NOT NULL REFERENCES Impuesto (Id),
    PeriocidadId bigint NOT NULL,
    Valor varchar(100) NOT NULL,
    FechaVencimiento date NOT NULL,
    CorreoNotificacion varchar(100),
    Estado boolean NOT NULL DEFAULT true
);
CREATE TABLE EmpresaImpuestoCorreo (
    EmpresaImpuestoId bigint NOT NULL REFERENCES EmpresaImpuesto (Id) ON DELETE CASCADE,
    Correo varchar(100) NOT NULL
);

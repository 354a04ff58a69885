-- Gestión: clientes y su asociación con las empresas del grupo.
-- Empresa, Cargo y EmpresaCentroCosto: db/06_gestion_empresas.sql.
CREATE TABLE Cliente (
    Id bigserial PRIMARY KEY,
    NombreLegal varchar(100) NOT NULL,
    NombreComercial varchar(100) NOT NULL,
    Nit varchar(20) NOT NULL,
    PaisId bigint NOT NULL REFERENCES Pais (Id),
    DepartamentoId bigint NOT NULL REFERENCES Departamento (Id),
    CiudadId bigint NOT NULL REFERENCES Ciudad (Id),
    Telefonos varchar(100) NOT NULL,
    Direccion varchar(100) NOT NULL,
    FechaAniversario date,
    CorreoContacto varchar(100),
    CorreoGerente varchar(100),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Cliente_Nit ON Cliente (Nit);

CREATE TABLE EmpresaCliente (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    Identificador varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX EmpresaCliente_EmpresaCliente ON EmpresaCliente (EmpresaId, ClienteId);

-- Contactos del cliente, por empresa (EmpresaClienteContacto) o del cliente solo (ClienteContacto).
CREATE TABLE ClienteContacto (
    Id bigserial PRIMARY KEY,
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    EmpresaId bigint REFERENCES Empresa (Id),
    PrimerNombre varchar(100) NOT NULL,
    SegundoNombre varchar(100),
    PrimerApellido varchar(100) NOT NULL,
    SegundoApellido varchar(100),
    Cargo varchar(45) NOT NULL,
    Correo varchar(100) NOT NULL,
    Celular varchar(45) NOT NULL,
    Telefono varchar(45),
    Mes int NOT NULL,
    Dia int NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

-- Productos del cliente; un subproducto nombra su producto (ProductoId).
CREATE TABLE ClienteProducto (
    Id bigserial PRIMARY KEY,
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    ProductoId bigint REFERENCES ClienteProducto (Id),
    Nombre varchar(100) NOT NULL,
    Fee double precision,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX ClienteProducto_Nombre ON ClienteProducto (ClienteId, COALESCE(ProductoId, 0), lower(Nombre));

-- Briefs de Gestión: cuestionarios de cada unidad de negocio, con sus preguntas (Tráfico los diligencia).
CREATE TABLE GesBrief (
    Id bigserial PRIMARY KEY,
    UnidadNegocioId bigint NOT NULL,
    Nombre varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX GesBrief_Nombre ON GesBrief (UnidadNegocioId, lower(Nombre));

CREATE TABLE GesBriefPregunta (
    Id bigserial PRIMARY KEY,
    GesBriefId bigint NOT NULL REFERENCES GesBrief (Id),
    Pregunta varchar(1000) NOT NULL,
    Descripcion varchar(1000),
    TipoPreguntaBriefId bigint NOT NULL REFERENCES TipoPreguntaBrief (Id),
    Obligatorio boolean NOT NULL DEFAULT false,
    Opciones text
);

-- Plan de negocio de cada cliente de la empresa: valor de cada mes de un año por centro de costo.
CREATE TABLE EmpresaClientePlanNegocio (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    CentroCostoId bigint NOT NULL REFERENCES EmpresaCentroCosto (Id),
    Anio int NOT NULL,
    Enero numeric(18,2) NOT NULL, Febrero numeric(18,2) NOT NULL, Marzo numeric(18,2) NOT NULL, Abril numeric(18,2) NOT NULL,
    Mayo numeric(18,2) NOT NULL, Junio numeric(18,2) NOT NULL, Julio numeric(18,2) NOT NULL, Agosto numeric(18,2) NOT NULL,
    Septiembre numeric(18,2) NOT NULL, Octubre numeric(18,2) NOT NULL, Noviembre numeric(18,2) NOT NULL, Diciembre numeric(18,2) NOT NULL
);
CREATE UNIQUE INDEX EmpresaClientePlanNegocio_Plan ON EmpresaClientePlanNegocio (EmpresaId, ClienteId, CentroCostoId, Anio);

-- Contratos del cliente (tipos de contrato de su país) y de cada empresa con su cliente; el PDF va en Archivo (db/09).
CREATE TABLE ClienteContrato (
    Id bigserial PRIMARY KEY,
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    TipoContratoId bigint NOT NULL REFERENCES TipoContrato (Id),
    Nombre varchar(200) NOT NULL,
    FechaFirma date NOT NULL,
    FechaInicio date NOT NULL,
    FechaFin date NOT NULL,
    Valor varchar(100) NOT NULL,
    Estado boolean NOT NULL DEFAULT true,
    DocumentoId bigint NOT NULL REFERENCES Archivo (Id)
);

CREATE TABLE EmpresaClienteContrato (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    NombreContrato varchar(200) NOT NULL,
    FechaContrato date NOT NULL,
    FechaFirma date NOT NULL,
    FechaTerminacion date NOT NULL,
    Valor varchar(100) NOT NULL,
    TipoContrato int NOT NULL,
    DocumentoId bigint NOT NULL REFERENCES Archivo (Id)
);

-- Documentos legales del cliente (tipos de documento legal de su país).
CREATE TABLE ClienteDocumentoLegal (
    Id bigserial PRIMARY KEY,
    ClienteId bigint NOT NULL REFERENCES Cliente (Id),
    TipoDocumentoLegalId bigint NOT NULL REFERENCES TipoDocumentoLegal (Id),
    DocumentoId bigint NOT NULL REFERENCES Archivo (Id),
    Estado boolean NOT NULL DEFAULT true
);

-- Plan de negocio anual de una unidad de negocio, con sus metas mensuales y sus recursos (documento del empleado y porcentaje).
CREATE TABLE PlanNegocio (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint REFERENCES Empresa (Id),
    UnidadNegocioId bigint NOT NULL REFERENCES UnidadNegocio (Id),
    Nombre varchar(100) NOT NULL,
    Anio varchar(4) NOT NULL,
    MetaAnual numeric(18,2) NOT NULL,
    PromedioMensual numeric(18,2) NOT NULL
);
CREATE UNIQUE INDEX PlanNegocio_Anio ON PlanNegocio (UnidadNegocioId, Anio);

CREATE TABLE PlanNegocioMensual (
    Id bigserial PRIMARY KEY,
    PlanNegocioId bigint NOT NULL REFERENCES PlanNegocio (Id),
    MesId int NOT NULL CHECK (MesId BETWEEN 1 AND 12),
    MetaPromedio numeric(18,2) NOT NULL, MetaPromedioRecurso numeric(18,2) NOT NULL,
    MetaEstimada numeric(18,2) NOT NULL, MetaEstimadaRecurso numeric(18,2) NOT NULL,
    Utilidad numeric(18,2) NOT NULL, UtilidadRecurso numeric(18,2) NOT NULL
);

CREATE TABLE PlanNegocioRecurso (
    Id bigserial PRIMARY KEY,
    PlanNegocioId bigint NOT NULL REFERENCES PlanNegocio (Id),
    Documento varchar(25) NOT NULL,
    Nombre varchar(200),
    Porcentaje numeric(5,2) NOT NULL
);

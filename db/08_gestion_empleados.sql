-- Gestión: empleados (datos básicos, familiares, seguridad social, información laboral y salarial), sus documentos,
-- memorandos y novedades, la nómina cargada de Excel, liquidaciones e indemnizaciones, y prospectos.

-- Catálogos fijos del empleado (sin página propia).
CREATE TABLE Parentesco (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO Parentesco (Nombre) VALUES ('Padre'), ('Madre'), ('Hermano(a)'), ('Hijo(a)'), ('Conyugue'), ('Otro');
CREATE TABLE ModalidadPago (
    Id bigserial PRIMARY KEY,
    Nombre varchar(45) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);
INSERT INTO ModalidadPago (Nombre) VALUES ('Mensual'), ('Quincenal');

CREATE TABLE Empleado (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    PersonaId bigint NOT NULL REFERENCES Persona (Id),
    -- Seguridad social
    EntidadSaludId bigint REFERENCES EntidadSalud (Id),
    EntidadCesantiaId bigint REFERENCES EntidadCesantia (Id),
    ARLId bigint REFERENCES ARL (Id),
    EntidadPensionId bigint REFERENCES EntidadPension (Id),
    CajaCompensacionId bigint REFERENCES CajaCompensacion (Id),
    -- Información laboral
    FechaIngreso date NOT NULL,
    FechaRetiro date,
    MotivoRetiro varchar(1024),
    NivelEstudio varchar(255),
    Profesion varchar(255),
    UnidadNegocioId bigint NOT NULL REFERENCES UnidadNegocio (Id),
    AreaId bigint NOT NULL REFERENCES Area (Id),
    CargoId bigint NOT NULL REFERENCES Cargo (Id),
    CorreoInstitucional varchar(100) NOT NULL,
    Extension varchar(5) NOT NULL,
    FechaPeriodoPrueba date NOT NULL,
    TipoContratoId bigint NOT NULL REFERENCES TipoContrato (Id),
    FechaTerminacionContrato date,
    -- Información salarial
    ValorSalario numeric(18, 2) NOT NULL,
    ValorBeneficioPrestacional numeric(18, 2),
    BonosAlimentacion numeric(18, 2),
    Otros numeric(18, 2),
    ObservacionesSalario varchar(1024),
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Empleado_Persona ON Empleado (EmpresaId, PersonaId);

-- Contacto de emergencia (E), cónyuge (C) e hijos (H) del empleado.
CREATE TABLE EmpleadoFamiliar (
    Id bigserial PRIMARY KEY,
    EmpleadoId bigint NOT NULL REFERENCES Empleado (Id),
    Tipo char(1) NOT NULL,
    TipoDocumentoId bigint NOT NULL REFERENCES TipoDocumento (Id),
    Documento varchar(25) NOT NULL,
    PrimerNombre varchar(45) NOT NULL,
    SegundoNombre varchar(45),
    PrimerApellido varchar(45) NOT NULL,
    SegundoApellido varchar(45),
    SexoId bigint NOT NULL REFERENCES Sexo (Id),
    ParentescoId bigint REFERENCES Parentesco (Id),
    Telefono varchar(200),
    Celular varchar(200),
    FechaNacimiento date
);

-- Empresas y unidades que pagan el salario, con su porcentaje.
CREATE TABLE EmpleadoDistribucionSalarial (
    Id bigserial PRIMARY KEY,
    EmpleadoId bigint NOT NULL REFERENCES Empleado (Id),
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    UnidadNegocioId bigint NOT NULL REFERENCES UnidadNegocio (Id),
    Porcentaje numeric(5, 2) NOT NULL
);

-- Retiros y reintegros con sus observaciones.
CREATE TABLE EmpleadoMovimiento (
    Id bigserial PRIMARY KEY,
    EmpleadoId bigint NOT NULL REFERENCES Empleado (Id),
    Tipo varchar(10) NOT NULL,
    Fecha date NOT NULL,
    Observaciones varchar(1024) NOT NULL
);

CREATE TABLE EmpleadoDocumento (
    Id bigserial PRIMARY KEY,
    EmpleadoId bigint NOT NULL REFERENCES Empleado (Id),
    Nombre varchar(100) NOT NULL,
    TipoDocumentoLegalId bigint NOT NULL REFERENCES TipoDocumentoLegalEmpleado (Id),
    NombreArchivo varchar(255) NOT NULL,
    TipoContenido varchar(100) NOT NULL,
    Contenido bytea NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE Memorando (
    Id bigserial PRIMARY KEY,
    Nombre varchar(255) NOT NULL,
    Type varchar(100),
    Path varchar(500) NOT NULL
);
CREATE TABLE EmpleadoMemorando (
    Id bigserial PRIMARY KEY,
    EmpleadoId bigint NOT NULL REFERENCES Empleado (Id),
    Observaciones varchar(300) NOT NULL,
    MemorandoId bigint NOT NULL REFERENCES Memorando (Id),
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE EmpleadoNovedad (
    Id bigserial PRIMARY KEY,
    EmpleadoId bigint NOT NULL REFERENCES Empleado (Id),
    TipoNovedadEmpleadoId bigint NOT NULL REFERENCES TipoNovedadEmpleado (Id),
    Observaciones varchar(1024) NOT NULL,
    FechaInicial date NOT NULL,
    FechaFinal date NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

CREATE TABLE Nomina (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    Mes varchar(2) NOT NULL,
    Ano varchar(4) NOT NULL,
    RutaArchivo varchar(500) NOT NULL,
    NombreArchivo varchar(255) NOT NULL
);
CREATE UNIQUE INDEX Nomina_Periodo ON Nomina (EmpresaId, Ano, Mes);
CREATE TABLE NominaDato (
    Id bigserial PRIMARY KEY,
    NominaId bigint NOT NULL REFERENCES Nomina (Id) ON DELETE CASCADE,
    Documento varchar(25) NOT NULL,
    SalarioBase numeric(18, 2) NOT NULL,
    BeneficioNoPrestacional numeric(18, 2) NOT NULL,
    BonoAlimentacion numeric(18, 2) NOT NULL,
    Otros numeric(18, 2) NOT NULL,
    Liquidacion numeric(18, 2) NOT NULL,
    Indemnizacion numeric(18, 2) NOT NULL,
    DiasVacaciones integer NOT NULL
);

-- Días entre dos fechas (inclusive) en el calendario comercial de 360 días (meses de 30).
CREATE FUNCTION Dias360(desde date, hasta date) RETURNS integer LANGUAGE sql IMMUTABLE AS $$
    SELECT ((extract(year FROM hasta) - extract(year FROM desde)) * 360 + (extract(month FROM hasta) - extract(month FROM desde)) * 30
        + least(extract(day FROM hasta), 30) - least(extract(day FROM desde), 30) + 1)::integer
$$;

-- Liquidación de prestaciones al corte (retiro o hoy) sobre el salario base: cesantías (salario × días del año / 360),
-- sus intereses (cesantías × 12% × días del año / 360), prima (salario × días del semestre / 360) y vacaciones (salario × días del año / 720).
CREATE FUNCTION ValorLiquidacion(salario numeric, ingreso date, corte date) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$
    SELECT round(salario * a / 360 + salario * a / 360 * 0.12 * a / 360 + salario * s / 360 + salario * a / 720, 2)
    FROM (SELECT Dias360(greatest(ingreso, date_trunc('year', corte)::date), corte) AS a,
                 Dias360(greatest(ingreso, (date_trunc('year', corte) + CASE WHEN extract(month FROM corte) > 6 THEN interval '6 months' ELSE interval '0' END)::date), corte) AS s) d
$$;

-- Indemnización por despido sin justa causa: a término fijo, los salarios del tiempo que faltaba del contrato;
-- a término indefinido, 30 días de salario por el primer año y 20 por cada año siguiente (y su fracción).
CREATE FUNCTION ValorIndemnizacion(salario numeric, ingreso date, corte date, terminacion date) RETURNS numeric LANGUAGE sql IMMUTABLE AS $$
    SELECT round(CASE WHEN terminacion IS NOT NULL THEN salario / 30 * greatest(Dias360(corte, terminacion) - 1, 0)
        ELSE salario / 30 * (30 + 20 * greatest(Dias360(ingreso, corte) / 360.0 - 1, 0)) END, 2)
$$;

-- Gestión: prospectos (candidatos) de una empresa: la persona, el cargo al que aspira, su salario,
-- sus aportes de seguridad social y parafiscales y el costo para la compañía (valores y porcentajes como se digitan).
CREATE TABLE Prospecto (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    PersonaId bigint NOT NULL REFERENCES Persona (Id),
    -- Información laboral
    UnidadNegocioId bigint NOT NULL REFERENCES UnidadNegocio (Id),
    AreaId bigint NOT NULL REFERENCES Area (Id),
    CargoId bigint NOT NULL REFERENCES Cargo (Id),
    TipoContratoId bigint NOT NULL REFERENCES TipoContrato (Id),
    ModalidadPagoId bigint NOT NULL REFERENCES ModalidadPago (Id),
    -- Información salarial
    ValorSalario numeric(18, 2) NOT NULL,
    ValorBeneficioNoPrestacional numeric(18, 2) NOT NULL,
    BonosAlimentacion numeric(18, 2) NOT NULL,
    Otros numeric(18, 2) NOT NULL,
    AuxilioTransporte numeric(18, 2) NOT NULL,
    ObservacionesSalario varchar(1024),
    EmpresaSalarioId bigint REFERENCES Empresa (Id),
    UnidadNegocioSalarioId bigint REFERENCES UnidadNegocio (Id),
    PorcentajeSalario numeric(5, 2),
    -- Seguridad social y parafiscales
    ValorCesantia bigint NOT NULL DEFAULT 0, PorcentajeCesantia bigint NOT NULL DEFAULT 0,
    ValorInteresCesantia bigint NOT NULL DEFAULT 0, PorcentajeInteresCesantia bigint NOT NULL DEFAULT 0,
    ValorPrimaServicios bigint NOT NULL DEFAULT 0, PorcentajePrimaServicios bigint NOT NULL DEFAULT 0,
    ValorVacaciones bigint NOT NULL DEFAULT 0, PorcentajeVacacion bigint NOT NULL DEFAULT 0,
    ValorPrestacionServicios bigint NOT NULL DEFAULT 0, PorcentajePrestacionServicios bigint NOT NULL DEFAULT 0,
    ValorPension bigint NOT NULL DEFAULT 0, PorcentajePension bigint NOT NULL DEFAULT 0,
    ValorSalud bigint NOT NULL DEFAULT 0, PorcentajeSalud bigint NOT NULL DEFAULT 0,
    ValorArl bigint NOT NULL DEFAULT 0, PorcentajeArl bigint NOT NULL DEFAULT 0,
    ValorSeguridadSocial bigint NOT NULL DEFAULT 0, PorcentajeSeguridadSocial bigint NOT NULL DEFAULT 0,
    ValorCajaCompensacion bigint NOT NULL DEFAULT 0, PorcentajeCajaCompensacion bigint NOT NULL DEFAULT 0,
    ValorIcbf bigint NOT NULL DEFAULT 0, PorcentajeIcbf bigint NOT NULL DEFAULT 0,
    ValorSena bigint NOT NULL DEFAULT 0, PorcentajeSena bigint NOT NULL DEFAULT 0,
    ValorAporteParafiscal bigint NOT NULL DEFAULT 0, PorcentajeAporteParafiscal bigint NOT NULL DEFAULT 0,
    -- Costo para la compañía
    ValorSubtotal bigint NOT NULL DEFAULT 0,
    ValorIndemnizacion bigint NOT NULL DEFAULT 0,
    ValorTotalCosto bigint NOT NULL DEFAULT 0,
    ValorTotalRecibido bigint NOT NULL DEFAULT 0,
    Estado boolean NOT NULL DEFAULT true
);
CREATE UNIQUE INDEX Prospecto_Persona ON Prospecto (EmpresaId, PersonaId);

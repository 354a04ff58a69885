-- Horas hombre: actividades que registra cada usuario y el cierre del registro por empresa.
-- TipoRegistroId: HorasHombreCustom.TiposRegistro (1 agencia, 2 cliente).
CREATE TABLE Actividad (
    Id bigserial PRIMARY KEY,
    UsuarioId bigint NOT NULL REFERENCES Usuario (Id),
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    TipoRegistroId int NOT NULL,
    TipoActividadId bigint NOT NULL REFERENCES TipoActividad (Id),
    Fecha date NOT NULL,
    HoraInicio time NOT NULL,
    HoraFin time NOT NULL,
    Observaciones varchar(249),
    ClienteId bigint REFERENCES Cliente (Id),
    OrdenTrabajoId bigint REFERENCES OrdenTrabajo (Id),
    PresupuestoId bigint REFERENCES Presupuesto (Id)
);
CREATE INDEX Actividad_UsuarioFecha ON Actividad (UsuarioId, Fecha);

-- Hasta esta fecha (inclusive) ya no se registran ni cambian actividades de la empresa.
CREATE TABLE ActividadCierre (
    EmpresaId bigint PRIMARY KEY REFERENCES Empresa (Id),
    Fecha date NOT NULL
);

-- Empleados (issue 8); aquí solo lo que el directorio de la empresa (issue 6) lee, por si aún no está.
CREATE TABLE IF NOT EXISTS Empleado (
    Id bigserial PRIMARY KEY,
    EmpresaId bigint NOT NULL REFERENCES Empresa (Id),
    PersonaId bigint NOT NULL REFERENCES Persona (Id),
    UnidadNegocioId bigint NOT NULL REFERENCES UnidadNegocio (Id),
    AreaId bigint NOT NULL REFERENCES Area (Id),
    CargoId bigint NOT NULL REFERENCES Cargo (Id),
    CorreoInstitucional varchar(100) NOT NULL,
    Extension varchar(5) NOT NULL,
    Estado boolean NOT NULL DEFAULT true
);

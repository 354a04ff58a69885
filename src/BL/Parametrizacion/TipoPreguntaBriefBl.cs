/*
 * Brief-question-type catalog: a plain CatalogoBl over TipoPreguntaBrief with no parent table.
 */
using PPE.Utils;

namespace BL.Parametrizacion
{
    public class TipoPreguntaBriefBl : CatalogoBl
    {
        public TipoPreguntaBriefBl(SesionModel sesion = null) : base(sesion, "TipoPreguntaBrief", "un tipo de pregunta de brief") { }
    }
}

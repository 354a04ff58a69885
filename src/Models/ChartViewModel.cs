/*
 * Holds chart data points: y is the value, label or indexLabel is its text, and id, val1 and val2
 * carry extra integers per point.
 */
using System.Web;

namespace SelraVia.Models
{
    public class GraficaBarrasViewModel
    {
        public int y { get; set; }
        public string label { get; set; }
    }

    public class GraficaPieViewModel
    {
        public int y { get; set; }
        public string indexLabel { get; set; }
    }

    public class GraficaPie2ViewModel
    {
        public int y { get; set; }
        public string indexLabel { get; set; }
        public int id { get; set; }
    }

    public class GraficaPie4ViewModel
    {
        public int y { get; set; }
        public string indexLabel { get; set; }
        public int val1 { get; set; }
        public int val2 { get; set; }
    }
}

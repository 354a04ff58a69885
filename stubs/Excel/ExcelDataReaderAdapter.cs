// Adaptador del API 2.x de ExcelDataReader (namespace Excel: ExcelReaderFactory, IExcelDataReader.AsDataSet,
// IsFirstRowAsColumnNames) sobre el paquete ExcelDataReader 3.6.0, que NuGet sirve. Solo los miembros que llaman.
using System;
using System.Data;
using System.IO;

namespace Excel
{
    public interface IExcelDataReader : IDisposable
    {
        bool IsFirstRowAsColumnNames { get; set; }
        DataSet AsDataSet();
        void Close();
    }

    public static class ExcelReaderFactory
    {
        public static IExcelDataReader CreateBinaryReader(Stream stream) =>
            new Lector(ExcelDataReader.ExcelReaderFactory.CreateBinaryReader(stream));

        public static IExcelDataReader CreateOpenXmlReader(Stream stream) =>
            new Lector(ExcelDataReader.ExcelReaderFactory.CreateOpenXmlReader(stream));

        private class Lector : IExcelDataReader
        {
            private readonly ExcelDataReader.IExcelDataReader _lector;

            public Lector(ExcelDataReader.IExcelDataReader lector) { _lector = lector; }

            public bool IsFirstRowAsColumnNames { get; set; }

            /// <summary>Una tabla por hoja, una fila por fila leída (la primera da los nombres si IsFirstRowAsColumnNames).</summary>
            public DataSet AsDataSet()
            {
                var datos = new DataSet();
                do
                {
                    var tabla = new DataTable(_lector.Name);
                    var primera = true;
                    while (_lector.Read())
                    {
                        if (primera)
                        {
                            for (var i = 0; i < _lector.FieldCount; i++)
                                tabla.Columns.Add(IsFirstRowAsColumnNames && _lector.GetValue(i) != null ? Convert.ToString(_lector.GetValue(i)) : "Column" + i, typeof(object));
                            primera = false;
                            if (IsFirstRowAsColumnNames) continue;
                        }
                        var valores = new object[tabla.Columns.Count];
                        for (var i = 0; i < valores.Length && i < _lector.FieldCount; i++)
                            valores[i] = _lector.GetValue(i);
                        tabla.Rows.Add(valores);
                    }
                    datos.Tables.Add(tabla);
                } while (_lector.NextResult());
                return datos;
            }

            public void Close() => _lector.Close();

            public void Dispose() => _lector.Dispose();
        }
    }
}

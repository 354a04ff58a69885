/*
 * Reads an Excel workbook from disk into a list of T, one object per data row. Every sheet must
 * start with a header row that names a column for each public property of T, matched without
 * regard to case. ValidateFile checks this before any row is read, which is why GetPositionColumn
 * can rely on finding each name. Rows from all sheets are appended to one list returned in
 * Transaction.Result. An empty sheet, a missing column, a wrong extension or an exception ends the
 * import with a message instead.
 */
using Excel;
using PPE.Utils;
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.ComponentModel.DataAnnotations;
using System.Reflection;

namespace SelraVia.Helpers
{
    public class ArchivoExcel
    {
        public static Transaction TransformarEnLista<T>(string path)
        {
            Transaction transaccion = new Transaction();

            try
            {
                var stream = File.Open(path, FileMode.Open, FileAccess.Read);
                IExcelDataReader excelReader;

                // The reader is chosen by extension, compared case-sensitively: .xls uses the
                // binary format and .xlsx the Open XML format.
                if (path.EndsWith(".xls"))
                    excelReader = ExcelReaderFactory.CreateBinaryReader(stream);
                else if (path.EndsWith(".xlsx"))
                    excelReader = ExcelReaderFactory.CreateOpenXmlReader(stream);
                else
                {
                    transaccion.Message = "El tipo de archivo es incorrecto (xls, xlsx).";
                    return transaccion;
                }

                //5. Data Reader methods
                var result = excelReader.AsDataSet();
                //6. Free resources (IExcelDataReader is IDisposable)
                excelReader.Close();

                List<T> lista = new List<T>();

                foreach (DataTable tabla in result.Tables)
                {
                    if (tabla.Rows.Count <= 0)
                    {
                        transaccion.Message = "La hoja no contiene datos.";
                        return transaccion;
                    }

                    // Row 0 is the header, and null cells become empty names so the name
                    // comparisons below do not fail.
                    var columnsNames = Array.ConvertAll(tabla.Rows[0].ItemArray, x => x == null ? string.Empty : x.ToString());
                    transaccion = ValidateFile<T>(columnsNames);

                    if (transaccion.State == TransactionState.DENIED)
                        return transaccion;

                    // Data rows start at index 1. A new T is built through its parameterless
                    // constructor, and each property is filled from the column with the same name.
                    for (int i = 1; i < tabla.Rows.Count; i++)
                    {
                        DataRow row = tabla.Rows[i];
                        object[] items = row.ItemArray;
                        T t = (T)Activator.CreateInstance(typeof(T));

                        foreach (PropertyInfo prop in typeof(T).GetProperties())
                        {
                            var nroColumna = GetPositionColumn(prop.Name, columnsNames);
                            // Nullable types are unwrapped because Convert.ChangeType cannot
                            // target Nullable<>. For an int? property, a cell holding 30.0 becomes
                            // the int 30.
                            var tipo = Nullable.GetUnderlyingType(prop.PropertyType) ?? prop.PropertyType;
                            // Empty cells leave non-string properties at their default instead of
                            // failing the conversion, while string properties still go through
                            // ChangeType.
                            if (items[nroColumna] is DBNull && tipo != typeof(string))
                                continue;
                            prop.SetValue(t, Convert.ChangeType(items[nroColumna], tipo, null));
                        }
                        lista.Add(t);
                    }
                }

                transaccion.State = TransactionState.SUCCESS;
                transaccion.Result = lista;
            }
            catch (Exception e)
            {
                transaccion.Message = e.Message;
            }

            return transaccion;
        }

        private static Transaction ValidateFile<T>(string[] columnsNames)
        {
            Transaction transaccion = new Transaction();
            T t = (T)Activator.CreateInstance(typeof(T));

            foreach (PropertyInfo prop in typeof(T).GetProperties())
            {
                if (!HasColumn(prop.Name, columnsNames))
                {
                    transaccion.Message = string.Format("La hoja no contiene la columna {0}.", prop.Name);
                    return transaccion;
                }
            }

            transaccion.State = TransactionState.SUCCESS;
            return transaccion;
        }

        private static int GetPositionColumn(string column, string[] columns)
        {
            for (int i = 0; i < columns.Length; ++i)
            {
                if (column.Equals(columns[i], StringComparison.InvariantCultureIgnoreCase))
                    return i;
            }
            // The 0 fallback is not reached during import, because ValidateFile has already
            // confirmed every property name is present. With duplicate headers, the first match
            // wins.
            return 0;
        }

        private static bool HasColumn(string column, string[] columns)
        {
            for (int i = 0; i < columns.Length; ++i)
            {
                if (column.Equals(columns[i], StringComparison.InvariantCultureIgnoreCase))
                    return true;
            }
            return false;
        }
    }
}

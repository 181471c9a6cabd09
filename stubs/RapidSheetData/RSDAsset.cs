// Stand-in for the Rapid Sheet Data runtime (Lib.RapidSheetData): sheets read from Resources "Sheets/<sheet>" (.tsv).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using UnityEngine;

namespace Lib.RapidSheetData
{
    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public class RSDObjectAttribute : Attribute
    {
    }

    public class RSDAsset : ScriptableObject
    {
        const BindingFlags Members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

        public void Init(MonoBehaviour owner)
        {
        }

        // First line: the row class's property names; then one row a line, tab-separated. A blank cell keeps the default.
        public List<T> GetSheet<T>(string sheetName)
        {
            List<T> rows = new List<T>();
            TextAsset asset = Resources.Load<TextAsset>("Sheets/" + sheetName);
            if (asset == null)
            {
                Debug.LogError("RSDAsset: sheet " + sheetName + " not found");
                return rows;
            }
            string[] lines = asset.text.TrimStart('\uFEFF').Replace("\r", string.Empty).Split('\n');
            string[] names = lines[0].Split('\t');
            for (int i = 1; i < lines.Length; i++)
            {
                if (lines[i].Trim().Length == 0)
                {
                    continue;
                }
                string[] cells = lines[i].Split('\t');
                object row = Activator.CreateInstance<T>();
                for (int c = 0; c < names.Length && c < cells.Length; c++)
                {
                    if (!SetColumn(row, names[c].Trim(), cells[c]) && i == 1)
                    {
                        Debug.LogWarning("RSDAsset: " + sheetName + " has column " + names[c] + " that " + typeof(T).Name + " lacks");
                    }
                }
                rows.Add((T)row);
            }
            return rows;
        }

        static bool SetColumn(object row, string name, string cell)
        {
            for (Type t = row.GetType(); t != null; t = t.BaseType)
            {
                PropertyInfo property = t.GetProperty(name, Members);
                if (property != null && property.SetMethod != null)
                {
                    property.SetValue(row, Convert(cell, property.PropertyType));
                    return true;
                }
                FieldInfo field = t.GetField(name, Members) ?? t.GetField("<" + name + ">k__BackingField", Members);
                if (field != null)
                {
                    field.SetValue(row, Convert(cell, field.FieldType));
                    return true;
                }
            }
            return false;
        }

        static object Convert(string cell, Type type)
        {
            if (type == typeof(string))
            {
                return cell;
            }
            cell = cell.Trim();
            if (cell.Length == 0)
            {
                return type.IsValueType ? Activator.CreateInstance(type) : null;
            }
            if (type.IsEnum)
            {
                return Enum.Parse(type, cell, true);
            }
            if (type == typeof(bool))
            {
                return cell == "1" || (cell != "0" && bool.Parse(cell));
            }
            return System.Convert.ChangeType(cell, type, CultureInfo.InvariantCulture);
        }
    }
}

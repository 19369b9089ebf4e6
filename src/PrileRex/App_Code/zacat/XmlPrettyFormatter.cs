using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using Npgsql;
using System;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Text;
using System.Xml;

namespace PrileRex.App_Code.zacat
{
    public static class XmlPrettyFormatter
    {
        /// <summary>
        /// Overwrites the file at path. The output is UTF-8 without a BOM, with LF line endings and
        /// four-space indentation.
        /// </summary>
        public static void SaveFormattedUtf8(XmlDocument doc, string path)
        {
            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "    ",
                NewLineChars = "\n",
                NewLineHandling = NewLineHandling.Replace,
                OmitXmlDeclaration = false, // keep <?xml ...?>
                Encoding = new UTF8Encoding(false) // UTF-8 بدون BOM
            };

            using (var fs = new FileStream(path, FileMode.Create, FileAccess.Write))
            using (var w = XmlWriter.Create(fs, settings))
            {
                // 1) اكتب ديكلاريشن إنت
                w.WriteStartDocument();
                // 2) ثم خزن العنصر الجذري بالشيمات والنيمسبيسز (صحيح للإنڤوَيس)
                if (doc.DocumentElement == null)
                    throw new Exception("DocumentElement is null.");

                // هذا ينسخ العنصر كاملاً (مع xmlns والبريفكسيس) بدل ما يكتب سترينج سادة
                doc.DocumentElement.WriteTo(w);
                w.WriteEndDocument();
                w.Flush();
            }
        }

        // (اختياري) لو عندك عنصر Signature تريده "مزيّن" حتى عند التضمين في أي سترينج لاحقاً
        public static string FormatNode(XmlNode node)
        {
            // Whitespace is not preserved on import, so indentation is rebuilt from scratch.
            // Indenting changes the bytes, so the result is not suitable for hashing or signing.
            var tempDoc = new XmlDocument { PreserveWhitespace = false };
            var imported = tempDoc.ImportNode(node, deep: true);
            tempDoc.AppendChild(imported);

            var settings = new XmlWriterSettings
            {
                Indent = true,
                IndentChars = "  ",
                NewLineChars = "\n",
                NewLineHandling = NewLineHandling.Replace,
                OmitXmlDeclaration = true
            };

            using (var sw = new StringWriter())
            using (var w = XmlWriter.Create(sw, settings))
            {
                tempDoc.Save(w);
                w.Flush();
                return sw.ToString();
            }
        }
        public static string GetFullXml(XmlDocument doc)
        {
            // Writing to a StringWriter makes the declaration say utf-16 no matter which Encoding
            // is set here.
            var settings = new XmlWriterSettings
            {
                OmitXmlDeclaration = false,           // يطبع <?xml version="1.0" ...?> كاملة
                Encoding = new UTF8Encoding(false),   // Unicode (بدون BOM)
                Indent = false                        // حافظ على نفس تنسيق المصدر
            };

            using (var sw = new StringWriter())
            using (var xw = XmlWriter.Create(sw, settings))
            {
                doc.Save(xw);
                xw.Flush();
                return sw.ToString(); // XML كامل بنفس البنية
            }
        }

    }
}

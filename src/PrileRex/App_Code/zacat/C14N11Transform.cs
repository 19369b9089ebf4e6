/*
 * Supplies an XML-DSig transform that announces the C14N 1.1 algorithm URI. All input, output and
 * inner-XML handling is passed to a standard XmlDsigC14NTransform, so the canonical bytes are
 * whatever that C14N 1.0 transform produces.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using Npgsql;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;
using System.Xml;


namespace PrileRex.App_Code.zacat
{
    public sealed class C14N11Transform : Transform
    {
        private readonly XmlDsigC14NTransform _inner = new XmlDsigC14NTransform();

        public C14N11Transform()
        {
            // C14N 1.1 URI for whole-document canonicalization.
            Algorithm = "http://www.w3.org/2006/12/xml-c14n11";
        }

        public override Type[] InputTypes => _inner.InputTypes;
        public override Type[] OutputTypes => _inner.OutputTypes;

        public override void LoadInput(object obj) => _inner.LoadInput(obj);

        public override object GetOutput() => _inner.GetOutput();
        public override object GetOutput(Type type) => _inner.GetOutput(type);

        public override void LoadInnerXml(XmlNodeList node) => _inner.LoadInnerXml(node);
        /// <summary>
        /// Adds no child XML when this transform's element is written out.
        /// </summary>
        protected override XmlNodeList GetInnerXml() => null;
    }
}

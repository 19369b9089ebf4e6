/*
 * Describes ECDSA with SHA-256 for SignedXml. SignedXml takes its digest from CreateDigest, and
 * the two nested adapters then sign or verify that hash directly with ECDsa.SignHash and
 * ECDsa.VerifyHash. The key passed in must be an ECDsa, or the casts throw InvalidCastException.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using PrileRex.Models_db;
using Npgsql;
using System.Security.Cryptography;
using System.Security.Cryptography.Xml;

namespace PrileRex.App_Code.zacat
{
    public sealed class Ecdsa256SignatureDescription : SignatureDescription
    {
        public Ecdsa256SignatureDescription()
        {
            KeyAlgorithm = typeof(ECDsa).AssemblyQualifiedName;
            DigestAlgorithm = typeof(SHA256).AssemblyQualifiedName;
        }

        /// <summary>
        /// The formatter therefore receives a 32-byte SHA-256 hash, not the raw canonical data.
        /// </summary>
        public override HashAlgorithm CreateDigest() => SHA256.Create();

        public override AsymmetricSignatureFormatter CreateFormatter(AsymmetricAlgorithm key)
            => new EcdsaFormatter((ECDsa)key);

        public override AsymmetricSignatureDeformatter CreateDeformatter(AsymmetricAlgorithm key)
            => new EcdsaDeformatter((ECDsa)key);

        private sealed class EcdsaFormatter : AsymmetricSignatureFormatter
        {
            private ECDsa _k;
            public EcdsaFormatter(ECDsa k) { _k = k; }
            public override void SetKey(AsymmetricAlgorithm key) { _k = (ECDsa)key; }
            public override void SetHashAlgorithm(string strName) { /* not needed with prehashed call */ }
            public override byte[] CreateSignature(byte[] rgbHash)
            {
                // SignHash returns the fixed-length r||s form, not DER; for a P-256 key that is 64
                // bytes.
                return _k.SignHash(rgbHash);
            }
        }

        private sealed class EcdsaDeformatter : AsymmetricSignatureDeformatter
        {
            private ECDsa _k;
            public EcdsaDeformatter(ECDsa k) { _k = k; }
            public override void SetKey(AsymmetricAlgorithm key) { _k = (ECDsa)key; }
            public override void SetHashAlgorithm(string strName) { /* not needed */ }
            /// <summary>
            /// Expects the same r||s layout that SignHash produces, so a DER-encoded signature does
            /// not verify.
            /// </summary>
            public override bool VerifySignature(byte[] rgbHash, byte[] rgbSignature)
                => _k.VerifyHash(rgbHash, rgbSignature);
        }
    }
}

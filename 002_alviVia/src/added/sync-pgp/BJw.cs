using System.Security.Cryptography;
using System.Text;
using Org.BouncyCastle.Crypto.Parameters;

namespace alviVia
{
    /// <summary>
    /// The keygrip of a public key (twin of the async JNa.B): the name GnuPG 2 gives the key's file in
    /// private-keys-v1.d, as 40 hex digits. Y takes the key parameters (RSAParameters,
    /// DSAParameters, ePx, JzK): RSA hashes n; DSA, ElGamal and EC keys hash each parameter as
    /// "(1:" name length ":" bytes ")" (libgcrypt's rule; EC: p a b g n q, no cofactor).
    /// </summary>
    internal static class BJw
    {
        public static void Y(object key, edM output)
        {
            edM data = new edM();
            if (key is RSAParameters)
            {
                data.a(Signed(((RSAParameters)key).Modulus));
            }
            else if (key is DSAParameters)
            {
                DSAParameters dsa = (DSAParameters)key;
                Grip(data, 'p', Signed(dsa.P));
                Grip(data, 'q', Signed(dsa.Q));
                Grip(data, 'g', Signed(dsa.G));
                Grip(data, 'y', Signed(dsa.Y));
            }
            else if (key is ePx)
            {
                ePx elGamal = (ePx)key;
                Grip(data, 'p', Signed(elGamal.t));
                Grip(data, 'g', Signed(elGamal.i));
                Grip(data, 'y', Signed(elGamal.B));
            }
            else if (key is JzK)
            {
                JzK ec = (JzK)key;
                if (ec.fO())
                {
                    // libgcrypt's tables for the two 25519 curves (a and b as it writes them), with
                    // the point without its 0x40 prefix.
                    Grip(data, 'p', ewa.Bs("7FFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFFED"));
                    Grip(data, 'a', ewa.Bs(ec.fv() ? "01" : "01DB41"));
                    Grip(data, 'b', ewa.Bs(ec.fv() ? "2DFC9311D490018C7338BF8688861767FF8FF5B2BEBE27548A14B235ECA6874A" : "01"));
                    Grip(data, 'g', ewa.Bs(ec.fv()
                        ? "04216936D3CD6E53FEC0A4E231FDD6DC5C692CC7609525A7B2C9562D608F25D51A6666666666666666666666666666666666666666666666666666666666666658"
                        : "04000000000000000000000000000000000000000000000000000000000000000920AE19A1B8A086B4E01EDD2C7748D14C923D4D7E6D7C61B229E9C5A27ECED3D9"));
                    Grip(data, 'n', ewa.Bs("1000000000000000000000000000000014DEF9DEA2F79CD65812631A5CF5D3ED"));
                    Grip(data, 'q', ec.W);
                }
                else
                {
                    ECDomainParameters domain = ec.Domain();
                    Grip(data, 'p', domain.Curve.Field.Characteristic.ToByteArrayUnsigned());
                    Grip(data, 'a', domain.Curve.A.ToBigInteger().ToByteArrayUnsigned());
                    Grip(data, 'b', domain.Curve.B.ToBigInteger().ToByteArrayUnsigned());
                    Grip(data, 'g', domain.G.GetEncoded(false));
                    Grip(data, 'n', domain.N.ToByteArrayUnsigned());
                    Grip(data, 'q', ec.Y(false));
                }
            }
            else
            {
                throw new ewr(109, "Unsupport public-key algorithms.");
            }
            byte[] grip;
            using (SHA1 sha = SHA1.Create()) grip = sha.ComputeHash(data.Y(), 0, data.n());
            StringBuilder hex = new StringBuilder();
            foreach (byte b in grip) hex.Append(b.ToString("X2"));
            output.M(hex.ToString());
        }

        private static void Grip(edM data, char name, byte[] value)
        {
            data.M("(1:" + name + value.Length + ":");
            data.a(value);
            data.M(")");
        }

        // An MPI as GnuPG stores it: a leading zero byte when the top bit is set.
        private static byte[] Signed(byte[] value)
        {
            if (value.Length == 0 || (value[0] & 0x80) == 0) return value;
            byte[] result = new byte[value.Length + 1];
            System.Array.Copy(value, 0, result, 1, value.Length);
            return result;
        }
    }
}

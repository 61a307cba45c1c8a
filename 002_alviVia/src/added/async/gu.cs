using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;

namespace alviVia
{
    /// <summary>
    /// ElGamal key generation (OpenPGP encryption keys, algorithm 16), an AsymmetricAlgorithm as the
    /// engine's crypto factory hands it out by name: set KeySize, then Qy makes a new key and gives its
    /// parameters. .NET has no ElGamal; the prime and the key pair come from BouncyCastle.
    /// </summary>
    internal class gu : AsymmetricAlgorithm
    {
        public gu()
        {
            LegalKeySizesValue = new[] { new KeySizes(512, 4096, 64) };
            KeySizeValue = 2048;
        }

        /// <summary>A new key of KeySize bits: P, G and Y, and the private exponent D when includePrivate.</summary>
        public gY Qy(bool includePrivate)
        {
            SecureRandom random = new SecureRandom();
            ElGamalParametersGenerator domain = new ElGamalParametersGenerator();
            domain.Init(KeySize, 20, random);
            ElGamalKeyPairGenerator generator = new ElGamalKeyPairGenerator();
            generator.Init(new ElGamalKeyGenerationParameters(random, domain.GenerateParameters()));
            AsymmetricCipherKeyPair pair = generator.GenerateKeyPair();
            ElGamalPublicKeyParameters pub = (ElGamalPublicKeyParameters)pair.Public;
            gY key = new gY();
            key.P = pub.Parameters.P.ToByteArrayUnsigned();
            key.G = pub.Parameters.G.ToByteArrayUnsigned();
            key.Y = pub.Y.ToByteArrayUnsigned();
            if (includePrivate) key.D = ((ElGamalPrivateKeyParameters)pair.Private).X.ToByteArrayUnsigned();
            return key;
        }
    }
}

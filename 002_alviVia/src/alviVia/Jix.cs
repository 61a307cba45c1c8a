namespace alviVia
{
    using System;
    using System.IO;
    using System.Runtime.CompilerServices;
    using System.Security.Cryptography;

    internal sealed partial class Jix : Jia, Jii, JiN
    {
        #region variables
        private JoP kbu = new JoP();
        private JoP kbv = new JoP();
        private bool kbs;
        private bool kbt;
        private Joi kbq = new Joi();
        private Joi tFd = new Joi();
        private Joi x = new Joi();
        private Joi kbr = new Joi();
        private bool G;
        private bool f;
        private JoJ kbw = new JoJ();
        private JoP kbx = new JoP();
        private JoP J = new JoP();
        private bool kby = false;
        private bool kbz = false;
        private JaJ kca = null;
        private JaJ kcb = null;
        private bool kcc;
        private bool kcd;
        private JoP kce = new JoP();
        private int kcf;
        private JoP kcu = new JoP();
        private JoP kcv = new JoP();
        private JoP kcw = new JoP();
        private JoP kcx = new JoP();
        private bool kcg;
        private bool kci;
        private bool y;
        private int kcj;
        private bool kck;
        private JoP kcl = new JoP();
        private long kcm;
        private long kcn;
        private int kco;
        private long kcp;
        private bool kcq;
        private int kcr;
        private bool L;
        private bool kcs;
        private bool kct;
        private JiC kcy;
        private bool kcz;
        private bool kda;
        private bool X;
        private bool kdb;
        private bool kdc;
        private bool O;
        private int kdd;
        private bool r;
        private bool Z;
        private bool Pk;
        private bool PP;
        private bool PG;
        private bool Pf;
        private JoP m = new JoP();
        private JoP p = new JoP();
        private JoP b = new JoP();
        private JoP d = new JoP();
        private JoP kdf = new JoP();
        private int kde;
        private int c;
        private bool e;
        private bool kch;
        private JiL s = null;
        #endregion

        #region Construction
        /// <summary>
        /// The owner is kept in s only when it is a JiL; otherwise s stays null. The flags set here
        /// before aZ (r, Z, O, kcg, y, PP, PG, kde, kcc, kcd and kdd) are not touched by aZ, so a
        /// reset through operation 1 keeps them.
        /// </summary>
        public Jix( object owner, object context ) : base( context )
        {
            if( owner is JiL )
            {
                this.s = (( JiL ) ( owner ));
            }

            this.kcy = new JiC( owner, context );
            this.kck = false;

            this.r = false;
            this.Z = false;
            this.O = false;
            this.kcg = false;
            this.y = false;
            this.PP = false;
            this.PG = false;

            this.kde = 2;

            // Both are true by default, so streams supplied through kca and kcb are closed by Db
            // after each operation unless these flags are cleared.
            this.kcc = true;
            this.kcd = true;

            this.kdd = 0;

            kco = 0;
            kcp = 0;

            this.aZ();
        }
        #endregion

        #region jv
        public bool M()
        {
            return this.G;
        }

        public void R( bool value )
        {
            this.G = value;
        }

        /// <summary>
        /// Returns the compression name chosen during the last encoding when there is one, and
        /// otherwise the configured name in b. After an encoding, setting b through D does not
        /// change this result until the next encoding copies b into kcw again.
        /// </summary>
        public string a()
        {
            if( this.kcw.L() > 0 )
            {
                return this.kcw.F();
            }
            else
            {
                return this.S();
            }
        }

        public string S()
        {
            return this.b.F();
        }

        public void D( string value )
        {
            this.b.M( value );
        }

        public void H( bool value )
        {
            kbs = value;
        }

        public string k()
        {
            return this.kbv.F();
        }

        public void i( string value )
        {
            this.kbv.M( value );
        }

        /// <summary>
        /// The same rule as a() applies: kcv from the last encoding wins over the configured
        /// algorithm in p.
        /// </summary>
        public string g()
        {
            if( this.kcv.L() > 0 )
            {
                return this.kcv.F();
            }
            else
            {
                return this.q();
            }
        }

        public string q()
        {
            return this.p.F();
        }

        public void g( string value )
        {
            this.p.M( value );
        }

        public bool E()
        {
            return this.r;
        }

        public void j( bool value )
        {
            this.r = value;
        }

        public bool B()
        {
            return this.Z;
        }

        public void F( bool value )
        {
            this.Z = value;
        }

        public bool aM()
        {
            return this.PP;
        }

        public void E( bool value )
        {
            this.PP = value;
        }

        public bool aa()
        {
            return this.kcg;
        }

        public void C( bool value )
        {
            this.kcg = value;
        }

        public bool aN()
        {
            return this.y;
        }

        public void k( bool value )
        {
            this.y = value;
        }

        public int aW()
        {
            return kde;
        }

        public void a( int value )
        {
            this.kde = value;
        }

        public Joi aT()
        {
            return this.kbq;
        }

        public Joi ax()
        {
            return this.tFd;
        }

        public Joi aS()
        {
            return this.x;
        }

        public void z( byte[] value )
        {
            this.d.E( value );
        }

        /// <summary>
        /// Filled by Db only when output went to the in-memory stream. Otherwise it keeps its
        /// earlier contents until a reset.
        /// </summary>
        public byte[] ap()
        {
            return this.kbw.i();
        }

        public string ak()
        {
            return this.kbu.F();
        }

        public void DR( string value )
        {
            this.kbu.M( value );
        }

        /// <summary>
        /// The same rule applies to the hash: kcu from the last encoding wins over kbu.
        /// </summary>
        public string ar()
        {
            if( this.kcu.L() > 0 )
            {
                return this.kcu.F();
            }
            else
            {
                return this.ak();
            }
        }

        /// <summary>
        /// The value is stored as text first. When it has at least two characters, the first two
        /// both pass Jiu.Ya and it does not name an existing file, kce is rebuilt from the value
        /// through Jiu.JM instead. A value that names a file stays a path and is read in NW.
        /// </summary>
        public void DD( string value )
        {
            this.kce.M( value );

            if( this.kce.L() >= 2 && ( Jiu.Ya( this.kce.wM( 0 ) ) && Jiu.Ya( this.kce.wM( 1 ) ) && !Jiu.YS( this.kce.F() ) ) )
            {
                this.kce.H();
                Jiu.JM( value, this.kce );
            }
        }

        public void DH( int value )
        {
            this.kcf = value;
        }
        #endregion


        #region methods
        public void ad()
        {
            this.Dj( 7 );
        }

        public void aq()
        {
            this.Dj( 2 );
        }

        public void aO()
        {
            this.Dj( 1 );
        }

        public void al()
        {
            this.Dj( 3 );
        }

        public void aE()
        {
            this.Dj( 4 );
        }

        public void aB()
        {
            this.Dj( 6 );
        }
        #endregion


        #region duration
        private void Dj( int operation )
        {
            // c is nonzero only while an operation runs, so a second call made before the first
            // returns fails with 129 instead of overwriting shared state.
            if( this.c != 0 )
            {
                throw new Jqo( 129, Jiu.YP( 129 ) );
            }

            Jqo innerException = null;

            try
            {
                this.c = operation;
                // Codes 0 and 1 only reset, so no streams are opened for them. For every other
                // code NM opens the input and output before the work starts.
                if( ( this.c != 0 ) && ( this.c != 1 ) )
                {
                    this.NM();
                }
                switch( this.c )
                {
                    case 0:
                    case 1:
                        this.aZ();
                        break;
                    case 2:
                    case 3:
                    case 4:
                        this.Dk( "Starting PGP message encoding" );
                        this.NN();

                        if( this.kck )
                        {
                            this.Ng();
                        }
                        else
                        {
                            this.Np();
                        }
                        this.Dk( "Finished PGP message encoding" );
                        break;
                    case 5:
                    case 6:
                    case 7:
                    case 8:
                        {
                            this.Dk( "Starting PGP message decoding" );

                            // kdd 2 forces recursive decoding of literal data off and kdd 1 forces
                            // it on. kdd 0 leaves O to be decided from the armor headers in NW.
                            if( this.kdd == 2 )
                            {
                                this.O = false;
                            }
                            else if( this.kdd == 1 )
                            {
                                this.O = true;
                            }

                            // kch and kci are results of a single decode and are cleared before
                            // each one. v sets kci once decryption succeeds.
                            this.kch = false;
                            this.kci = false;
                            if( this.kck )
                            {
                                this.Nx();
                            }
                            else
                            {
                                this.NW();
                            }
                            this.HR( this.c );

                            this.Dk( "Finished PGP message decoding" );
                            break;
                        }
                }
            } // try
            catch( Jqo ex )
            {
                // Only Jqo is captured, so other exceptions pass through the finally block without
                // the nS notification.
                innerException = ex;
            } // catch
            finally
            {
                // The error is reported through nS before the streams are closed, and it is
                // rethrown only after cleanup.
                if( innerException != null )
                {
                    this.nS( innerException.n(), innerException.S() );
                } // if (innerException != null)

                if( ( this.c != 0 ) && ( this.c != 1 ) )
                {
                    // Db is told whether the operation failed so it can delete a partial output
                    // file when PG is set.
                    this.Db( innerException != null );
                }

                // c is reset even on failure, so the next call is accepted.
                this.c = 0;
            } // finally

            if( innerException != null )
            {
                throw innerException;
            } // if (innerException != null)
        }

        /// <summary>
        /// Restores the defaults: SHA256 hash, AES128 encryption, zip compression, and empty
        /// inputs, outputs and key lists. The supplied streams in kca and kcb are not cleared here.
        /// </summary>
        private void aZ()
        {
            this.c = 0;

            this.kbs = false;
            this.kbt = false;
            this.kbu.M( "SHA256" );
            this.kbv.H();
            this.p.M( "AES128" );
            this.b.M( "zip" );
            this.d.H();

            this.kbw.V();
            this.kbx.H();
            this.J.H();
            this.kcl.H();
            this.m.H();
            this.kcu.H();
            this.kcv.H();
            this.kcw.H();
            this.kcx.H();

            this.kcy.E();
            this.kdf.H();

            this.G = false;
            this.f = false;

            this.tFd.Clear();
            this.kbq.Clear();
            this.x.Clear();
            this.kbr.Clear();
            this.kby = false;
            this.kbz = false;

            this.kcf = 1;
            this.e = true;

            this.kcj = 4;
            this.kcm = 0;
            this.kcn = 0;
            this.kcp = 0;
            this.kcq = true;
            this.kcr = 0;
            this.L = false;
            this.kcs = false;
            this.kct = false;
            this.kcz = false;
            this.kda = false;
            this.X = false;
            this.kdb = false;
            this.kdc = true;
            this.Pk = true;
            this.kch = false;
            this.kci = false;
            this.Pf = false;
        }

        private void NM()
        {
            JoP message = new JoP();

            this.kcm = this.kcn = 0;
            this.kcp = 0;

            this.X = false;
            // The overwrite check is skipped when output goes to the Progress event or to a stream
            // already in kcb, and when f allows overwriting.
            if( !this.kda && ( this.kcb == null ) && ( this.J.L() > 0 && ( !this.f && Jiu.YS( this.J.F() ) ) ) )
            {
                throw new Jqo( 135, "OutputFile already exists and Overwrite is False." );
            }

            // PGPZip compression runs before the input is opened, because its archive, in kbx or
            // in d, is what is read next as the input.
            if( ( this.kcx.L() > 0 && ( ( this.c == 2 || this.c == 3 || this.c == 4 ) ) ) )
            {
                if( this.kbx.L() > 0 && !this.f && Jiu.YS( this.kbx.F() ) )
                {
                    throw new Jqo( 135, "PGPZip temp file already exists and Overwrite is False." );
                }

                this.kcy.E();
                this.kcy.Nr( this.f );

                message.M( "Starting to compress PGPZip files \"" );
                message.j( this.kcx.F() );
                message.j( "\" to " );

                if( this.kbx.L() > 0 )
                {
                    this.kcy.NN( this.kbx.F() );
                    message.j( "\"" );
                    message.j( this.kbx.F() );
                    message.j( "\"" );
                }
                else
                {
                    // d is cleared and reused as the archive buffer, so bytes set through z are
                    // replaced.
                    this.d.H();
                    this.kcy.M( this.d );
                    message.j( "memory" );
                }

                this.Dk( message.F() );

                this.kcy.mW( this.kcx.F() );
                this.kcy.NO();

                this.Dk( "Finished compressing PGPZip files" );
            }

            // kby and kbz record whether this class opened the streams and therefore must close
            // them in Db.
            this.kby = this.kbz = false;
            // The input comes from the first available source in this order: the Progress event, a
            // stream already in kca, the file in kbx, then the bytes in d.
            if( this.kcz )
            {
                this.Da( "Starting to read data from Progress event" );
                this.kca = new Jif( this );
                this.kby = true;
            }
            else if( this.kca == null )
            {
                if( this.kbx.L() > 0 )
                {
                    try
                    {
                        this.Dk( "Starting to read data from \"" + this.kbx.F() + "\"" );
                        this.kca = new Jaw( this.kbx.F() );
                    } // try
                    catch( FileNotFoundException ex )
                    {
                        // A missing input file is reported as 115. Other exceptions from Jaw pass
                        // through unchanged.
                        throw new Jqo( 115, "An I/O exception has occurred: " + Jqo.B( ex ) );
                    } // catch
                }
                else
                {
                    this.Da( "Starting to read data from InputMessage property" );
                    this.kca = new JaB( this.d.t() );
                }
                this.kby = true;
            }
            else
            {
                this.Da( "Starting to read data from InputStream property" );
                // For a caller-supplied stream, ownership follows kcc.
                this.kby = this.kcc;
            }

            try
            {
                this.kcm = this.kca.Qe();
            } // try
            catch( Exception )
            {
                // -1 marks the input length as unknown.
                this.kcm = -1;
            } // catch

            if( this.kda )
            {
                this.Da( "Starting to write data to Progress event" );
                this.kcb = new Jiq( this );
                this.kbz = true;
            }
            else if( this.kcb == null )
            {
                if( this.J.L() > 0 )
                {
                    try
                    {
                        this.Dk( "Starting to write data to \"" + this.J.F() + "\"" );
                        this.kcb = new Jad( this.J.F() );
                    } // try
                    catch( FileNotFoundException ex )
                    {
                        throw new Jqo( 116, "An I/O exception has occurred: " + Jqo.B( ex ) );
                    } // catch
                }
                else
                {
                    this.Da( "Starting to write data to OutputMessage property" );
                    this.kcb = new Jae();
                }
                this.kbz = true;
            }
            else
            {
                this.Da( "Starting to write data to OutputStream property" );
                this.kbz = this.kcd;
            }
        }

        private void Db( bool failed )
        {
            JoP message = new JoP();

            if( this.kbx.L() > 0 )
            {
                message.M( "Finished reading data from file \"" );
                message.j( this.kbx.F() );
                message.j( "\"" );
                this.Dk( message.F() );
            }
            else
            {
                this.Da( "Finished reading data" );
            }

            if( this.J.L() > 0 )
            {
                message.M( "Finished writing data to file \"" );
                message.j( this.J.F() );
                message.j( "\"" );
                this.Dk( message.F() );
            }
            else
            {
                this.Da( "Finished writing data" );
            }

            try
            {
                if( this.kby && ( this.kca != null ) )
                {
                    this.DO( "Closing input stream" );
                    this.kca.QN();
                    this.kca = null;
                }

                if( this.kbz && ( this.kcb != null ) )
                {
                    this.DO( "Closing output stream" );

                    // The in-memory bytes are copied into kbw before QN closes the stream, and
                    // ap() returns them afterwards.
                    if( this.kcb is Jae )
                    {
                        this.kbw.M( ( ( Jae ) ( this.kcb ) ).i() );
                    }

                    this.kcb.QN();

                    try
                    {
                        // A partial output file is deleted only when PG is set, the operation
                        // failed, output did not go to the Progress event and it went to the file
                        // named in J. Errors from the delete are ignored so they do not replace
                        // the original failure.
                        if( ( this.PG && failed && !this.kda ) && ( this.kcb is Jad && this.J.L() > 0 ) )
                        {
                            Jiu.YW( this.J.F() );
                        }
                    } // try
                    catch( Exception )
                    {
                    } // catch

                    this.kcb = null;
                }
            } // try
            catch( IOException )
            {
                // Only an IOException from closing becomes 116; other exceptions pass through.
                throw new Jqo( 116, "Error writing data." );
            } // catch

            // Extraction runs only after the output is closed, because it reads the decoded
            // archive from file J or from kbw. Code 8 is not included, so a partial decode is
            // never extracted.
            if( ( this.kcx.L() > 0 && ( ( this.c == 5 || this.c == 6 || this.c == 7 ) ) ) )
            {
                this.kcy.E();
                this.kcy.Nr( this.f );
                this.kcy.Nf( this.kcx.F() );

                message.M( "Starting to extract PGPZip files from " );

                if( this.J.L() > 0 )
                {
                    this.kcy.NN( this.J.F() );
                    message.j( "\"" );
                    message.j( this.J.F() );
                    message.j( "\"" );
                }
                else
                {
                    this.kcy.mW( this.kbw.i() );
                    message.j( "memory" );
                }
                message.j( " to \"" );
                message.j( this.kcx.F() );
                message.j( "\"" );

                // A Jqo from NU skips extraction and its log messages without failing the
                // operation.
                bool extracted = false;
                try
                {
                    this.kcy.NU();
                    extracted = true;
                } // try
                catch( Jqo )
                {
                } // catch

                if( extracted )
                {
                    this.Dk( message.F() );

                    this.kcy.a();
                    this.Dk( "Finished extracting PGPZip files" );
                }
            }
        }

        /// <summary>
        /// Seeds the automatic choices kcu, kcw and kcv with the configured values, then replaces
        /// them from key preferences when kcq, kct, kcs or L ask for it.
        /// </summary>
        private void NN()
        {
            this.kcu.wb( this.kbu );
            this.kcw.wb( this.b );
            this.kcv.wb( this.p );

            JoP message = new JoP();

            // This is the fallback compression id. It stays in effect when L is set but no key
            // supplies a preference.
            byte compressionAlgorithm = Jiu.mK( this.S() );

            bool encrypt = ( ( this.c  == 3 || this.c == 4 ) );
            bool sign = ( ( this.c == 2 || this.c == 4 ) );

            // Signing is dropped when Jiu.mm maps the configured symmetric algorithm to 0.
            if( sign && Jiu.mm( this.q() ) == 0 )
            {
                sign = false;
            }

            // This block runs when kcq, kct or L is set. Keys without a secret part are skipped,
            // and when several keys qualify, the last one's values win.
            if( encrypt && ( !( !this.kcq && !this.kct ) || this.L ) )
            {
                byte hashAlgorithm = 0;
                bool hasKey = false;

                Joi encryptKeys = this.kbq;
                for( int i = 0; i < encryptKeys.Count; i++ )
                {
                    Jig key = ( Jig ) ( encryptKeys[i] );
                    if( !key.SecretKeyExists() )
                    {
                        continue;
                    }

                    hasKey = true;
                    if( this.kct )
                    {
                        message.H();
                        key.i( message );
                        hashAlgorithm = ( byte ) ( message.wM( 0 ) );
                    }
                    // Compression is taken from encryption keys only when not signing; when
                    // signing, the signing keys supply it below.
                    if( !sign && this.L )
                    {
                        message.H();
                        key.n( message );
                        compressionAlgorithm = ( byte ) ( message.wM( 0 ) );
                    }
                    if( this.kcq )
                    {
                        // kcq starts from the configured hash when kct gave none, then lets Jiu.H
                        // adjust it for each key.
                        if( hashAlgorithm == 0 )
                        {
                            hashAlgorithm = Jiu.Yc( this.ak() );
                        }
                        hashAlgorithm = Jiu.H( key.j(), key.F(), hashAlgorithm );
                    }
                }

                // kcu changes only when at least one key had a secret part; otherwise it keeps the
                // configured hash.
                if( ( this.kcq || this.kct ) & hasKey )
                {
                    this.kcu.M( Jiu.mr( hashAlgorithm ) );

                    message.M( "Automatically selected signature hash algorithm: \"" );
                    message.j( this.kcu.F() );
                    message.j( "\"" );

                    this.Dk( message.F() );
                }
            }
            if( sign )
            {
                byte symmetricAlgorithm = 0;

                Joi signKeys = this.tFd;
                for( int i = 0; i < signKeys.Count; i++ )
                {
                    Jig key = ( Jig ) ( signKeys[i] );
                    // Keys with neither a public nor a secret part are skipped, and the last
                    // qualifying key wins.
                    if( !key.PublicKeyExists() && !key.SecretKeyExists() )
                    {
                        continue;
                    }

                    if( this.kcs )
                    {
                        message.H();
                        key.j( message );
                        symmetricAlgorithm = ( byte ) ( message.wM( 0 ) );
                    }
                    if( this.L )
                    {
                        message.H();
                        key.n( message );
                        compressionAlgorithm = ( byte ) ( message.wM( 0 ) );
                    }
                    // When r is set, any signing key whose g() returns 0 clears Pk. Pk is not set
                    // back here, so it stays false until aZ runs.
                    if( this.r )
                    {
                        int keyInfo = key.g();
                        if( ( keyInfo == 0 ) )
                        {
                            this.Pk = false;
                        }
                    }
                }

                // With kcs set, kcv is replaced even if no key qualified. In that case the name
                // Jiu.mW gives for id 0 is stored.
                if( this.kcs )
                {
                    this.kcv.M( Jiu.mW( symmetricAlgorithm ) );
                    message.M( "Automatically selected encryption algorithm: \"" );

                    message.j( this.kcv.F() );
                    message.j( "\"" );

                    this.Dk( message.F() );
                }
            }
            if( this.L )
            {
                this.kcw.M( Jiu.mS( compressionAlgorithm ) );
                message.M( "Automatically selected compression method: \"" );

                message.j( this.kcw.F() );
                message.j( "\"" );

                this.Dk( message.F() );
            }
        }

        #region usedecrypt
        private void NW()
        {
            bool detached = false;
            bool handled = false;

            Jid armor = new Jid();

            this.kbr.Clear();

            // A detached signature is used only for codes 6 and 7. For other codes a value in kce
            // is ignored.
            if( ( this.kce != null && this.kce.L() > 0 ) && ( ( this.c == 6 || this.c == 7 ) ) )
            {
                detached = true;

                this.Dk( "Detached signature specified." );

                // When kce names an existing file, the file contents replace the path.
                if( Jiu.YS( this.kce.F() ) )
                {
                    JoP message = new JoP();

                    message.M( "Read deatched signature data from: \"" );
                    message.o( this.kce.F(), this.kce.L() );
                    message.j( "\"" );

                    this.Dk( message.F() );

                    message.H();
                    Jiu.D( this.kce.F(), message );
                    this.kce.wb( message );
                }

                this.Da( "Checking if detached signature is ASCII armored or not" );
                if( Jiu.YO( this.kce.t()[0] ) )
                {
                    this.Da( "Detached signature is ASCII armored, starting to decode" );

                    armor.C( this.kce, false );

                    this.Da( "ASCII armored decoding complete" );

                    // A detached signature must have armor type 5; anything else fails with 119.
                    if( armor.V() != 5 )
                    {
                        throw new Jqo( 119, "Not a signature message." );
                    }

                    this.S( armor.q(), armor.n() );
                }
                else
                {
                    this.Da( "Detached signature is not ASCII armored" );
                    this.S( this.kce.t(), this.kce.L() );
                }

                // kce is cleared after use, so a detached signature serves a single verification
                // and must be set again for the next one.
                this.kce.H();
            }
            else
            {
                armor.u( this );
                armor.j( this.kca, this.kdb );
            }

            // 99 marks data that is not ASCII armored, which has no headers to collect.
            if( ( armor.V() != 99 ) )
            {
                this.Da( "Starting to read message headers" );
                for( int i = 0; i < armor.g(); i++ )
                {
                    this.kbr.Add( new hw( armor.w( i ), armor.B( i ) ) );
                }
                this.Da( "Finished reading message headers" );
            }

            // With kdd 0, recursive decoding is enabled only when a header value contains "PGP
            // Command Line". O is set to false first, so a previous decode does not carry over.
            if( this.kdd == 0 )
            {
                this.O = false;
                int headerCount = armor.g();
                for( int i = 0; i < headerCount; i++ )
                {
                    JoP header = new JoP();
                    header.M( armor.B( i ) );

                    if( header.wc( "PGP Command Line" ) >= 0 )
                    {
                        this.O = true;
                        this.Da( "Found special version header, will recursive decode the message." );
                        break;
                    }
                }
            }

            if( !detached )
            {
                if( ( armor.V() != 99 ) )
                {
                    this.Da( "Message is ASCII armored, starting to decode" );

                    // Armor type 6 is decoded entirely by Dm and skips packet reading. Type 5 only
                    // logs a warning here, and its packets are read as usual.
                    if( ( armor.V() == 6 ) )
                    {
                        handled = true;
                        this.Dm( armor );
                    }
                    else
                    {
                        if( ( armor.V() == 5 ) )
                        {
                            this.Dk( "Warning: Not a signed message." );
                        }
                    }
                }
            }

            if( !detached && !handled )
            {
                Jit state = new Jit();

                this.Dk( "Starting to read packets" );
                // stopAtEncrypted is set for code 8, decrypt for codes 5 and 7, and verify for
                // codes 6 and 7.
                this.n( armor, ( this.c == 8 ), ( this.c == 5 || this.c == 7 ), ( this.c == 6 || this.c == 7 ), state );
                this.Dk( "Finished reading packets" );
            }
        }

        /// <summary>
        /// Reads packets from source until it is exhausted and writes literal data to kcb.
        /// Compressed and decrypted contents are read with the same state, so one-pass counts and
        /// running hashes carry across levels. A recursive literal decode starts with a new Jit.
        /// </summary>
        private void n( JiK source, bool stopAtEncrypted, bool decrypt, bool verify, Jit state )
        {
            // A 131072-byte (128 KiB) copy buffer is reused for every literal chunk.
            byte[] buffer = new byte[ 131072 ];

            int index = 0;
            int mode = 0;
            Joi packets = new Joi();
            Joi signatures = new Joi();

            while( true )
            {
                // packets keeps every packet read so far at this level, so v can scan it for the
                // session-key packets that came before the encrypted data.
                index = packets.Count;
                this.Da( "Reading next packet" );

                JNh.k( source, packets );
                if( packets.Count <= index )
                {
                    this.Da( "No more packets" );
                    break;
                }

                JNN packet = ( JNN ) ( packets[index] );
                this.DQ( packet );

                // The packet type is classified only while mode is 0. After that the mode stays
                // fixed for the rest of this level, except after a one-pass packet, which resets
                // it. Tags 1, 3, 9 and 18 lead to encrypted handling, 2 to a signature, 4 to a
                // one-pass signature, 8 to compressed data and 11 to literal data. Marker packets
                // (10) are skipped, and any other tag fails with 123.
                if( mode == 0 )
                {
                    if( packet.D() == 1 || packet.D() == 3 || packet.D() == 9 || packet.D() == 18 )
                    {
                        mode = 1;
                        this.Dk( "Found encrypted packet" );
                    }
                    else
                    {
                        if( packet.D() == 2 )
                        {
                            mode = 2;
                            this.Dk( "Found signed packet" );
                        }
                        else
                        {
                            if( packet.D() == 4 )
                            {
                                mode = 5;
                                this.Dk( "Found one-pass signature packet" );
                            }
                            else
                            {
                                if( packet.D() == 8 )
                                {
                                    mode = 3;
                                    this.Dk( "Found compressed packet" );
                                }
                                else
                                {
                                    if( packet.D() == 11 )
                                    {
                                        mode = 4;
                                        this.Dk( "Found literal packet" );
                                    }
                                    else
                                    {
                                        if( packet.D() == 10 )
                                        {
                                            this.Dk( "Skip marker packet" );
                                        }
                                        else
                                        {
                                            throw new Jqo( 123, "Unknown PGP message type" );
                                        }
                                    }
                                }
                            }
                        }
                    }
                }

                switch( mode )
                {
                    case 1:
                        {
                            JoP keyId = new JoP();

                            // Type 1 packets only report the recipient key id here. Type 3 packets
                            // stay in packets until v scans them.
                            if( packet.D() == 1 )
                            {
                                JNo keyPacket = ( JNo ) ( packet );

                                keyId.H();
                                Jiu.i( keyPacket.w(), 8, keyId );
                                this.nn( keyId.F(), Jiu.mQ( keyPacket.F() ) );
                            }
                            else if( packet.D() == 9 || packet.D() == 18 )
                            {
                                // Code 8 stops at the first encrypted data packet without
                                // decrypting it.
                                if( stopAtEncrypted )
                                    return;

                                this.v( packet, packets, stopAtEncrypted, decrypt, verify, state );
                            }
                            break;
                        }
                    case 2:
                    case 4:
                        if( packet.D() == 11 )
                        {
                            this.Dk( "Starting to output message" );
                            JNL literal = ( JNL ) ( packet );

                            // A failed recursive decode is undone with literal.u() before the
                            // plain output loop runs.
                            if( this.O )
                            {
                                try
                                {
                                    this.Dk( "trying to recursive decode." );
                                    Jit nestedState = new Jit();
                                    this.n( literal, stopAtEncrypted, decrypt, verify, nestedState );
                                }
                                catch( Exception )
                                {
                                    this.Dk( "Recursive decode fail, rolling back." );
                                    literal.u();
                                } // catch
                            }

                            try
                            {
                                int read;

                                // Wf returns a negative value at the end of the data; 0 only means
                                // no bytes arrived this round.
                                do
                                {
                                    read = literal.Wf( buffer, 131072 );

                                    if( read > 0 )
                                    {
                                        if( verify )
                                        {
                                            int count = state.U.Count;

                                            // When no signature or one-pass packet has started a
                                            // hash yet, a hash is started for every algorithm in
                                            // Jiu.X(). state.S and state.U always grow together,
                                            // so the id at each position in S names the hash at
                                            // the same position in U.
                                            if( count <= 0 )
                                            {
                                                for( int i = 0; i < Jiu.X().Length; i++ )
                                                {
                                                    state.S.S( Jiu.X()[i] );
                                                    xe hash = Jiu.P( Jiu.X()[i] );
                                                    state.U.Add( hash );
                                                }

                                            }

                                            try
                                            {
                                                for( int i = 0; i < state.U.Count; i++ )
                                                {
                                                    xe hash = ( xe ) ( state.U[i] );
                                                    Jiu.o( hash, buffer, 0, read );
                                                }
                                            } // try
                                            catch( System.Security.Cryptography.CryptographicException ex )
                                            {
                                                // Hash failures surface as Jqo rather than as
                                                // CryptographicException.
                                                throw new Jqo( ex );
                                            } // catch
                                        }
                                        // Each chunk is hashed before it is written.
                                        this.kcb.O( buffer, 0, read );
                                    }
                                } while( !( read < 0 ) );
                            }
                            catch( IOException ex )
                            {
                                throw new Jqo( ex, 116, "Error writing data." );
                            } // catch

                            this.kdf.M( literal.S() );
                            this.Dk( "Finished outputting message" );

                            // Signatures queued before the literal are checked once all of its
                            // data has been hashed, then they are dropped.
                            for( int i = 0; i < signatures.Count; ++i )
                            {
                                this.Dk( "Starting to verify message" );
                                JKP signature = ( JKP ) ( signatures[i] );

                                this.a( signature, state.S, state.U );
                                this.Dk( "Finished verifying message" );
                            }
                            signatures.Clear();
                        }
                        else if( packet.D() == 2 )
                        {
                            if( verify )
                            {
                                // With no pending one-pass signature, the signature comes before
                                // its data. It is queued and a hash for its algorithm is started.
                                // Otherwise it closes a pending one-pass packet and is verified at
                                // once against the running hashes.
                                int count = state.v;
                                if( count <= 0 )
                                {
                                    JKP signature = ( JKP ) ( packet );
                                    int hashAlgorithm = signature.C();
                                    signatures.Add( packet );
                                    state.S.S( ( byte ) ( hashAlgorithm & 0xFF ) );
                                    xe hash = Jiu.P( hashAlgorithm );
                                    state.U.Add( hash );
                                }
                                else
                                {
                                    this.Dk( "Starting to verify message" );
                                    state.v--;

                                    JKP signature = ( JKP ) ( packet );

                                    this.a( signature, state.S, state.U );
                                    this.Dk( "Finished verifying message" );
                                }
                            }
                            else
                            {
                                // Without verify, a signature is reported through nS and decoding
                                // continues.
                                this.nS( 119, "A signature was detected, but not verified." );
                            }
                        }
                        break;
                    case 3:
                        if( packet.D() == 8 )
                        {
                            this.Dk( "Starting to decompress message" );
                            // Hashes started outside the compressed packet also cover the data
                            // inside it.
                            this.n( ( Jiv ) ( packet ), stopAtEncrypted, decrypt, verify, state );
                            this.Dk( "Finished decompressing message" );
                        }
                        break;
                    case 5:
                        this.Dk( "Found One-pass signature, starting to compute hash" );
                        if( verify )
                        {
                            // Each one-pass packet adds one pending signature and one hash. Mode
                            // returns to 0 so the next packet is classified afresh.
                            state.v++;
                            JNi onePass = ( JNi ) ( packet );
                            state.S.S( ( byte ) ( onePass.L() & 0xFF ) );
                            xe hash = Jiu.P( onePass.L() );
                            state.U.Add( hash );
                        }
                        mode = 0;
                        break;
                } // switch (mode)
            } // while (true)
            // A one-pass packet without a matching signature, or a queued signature with no
            // literal data after it, fails with 134.
            if( state.v > 0 || ( signatures.Count > 0 ) )
            {
                throw new Jqo( 134, "Unsupported signature structure." );
            }
        }

        /// <summary>
        /// Recovers the session key from the key packets collected in packets, decrypts the given
        /// type 9 or 18 packet and reads its contents with the same state.
        /// </summary>
        private void v( JNN packet, Joi packets, bool stopAtEncrypted, bool decrypt, bool verify, Jit state )
        {
            JoP keyId = new JoP();
            JoJ sessionKey = new JoJ();

            JoP message;
            byte symmetricAlgorithm = 0;

            // In the first pass, public-key packets are looked up with V(id, false) and passphrase
            // packets are tried too. The pass stops at the first packet that yields a non-empty
            // session key, so earlier packets win.
            for( int i = 0; ( sessionKey.F() <= 0 && i < packets.Count ); i++ )
            {
                JNN candidate = ( JNN ) ( packets[i] );
                int packetType = candidate.D();

                if( packetType == 1 )
                {
                    JNo keyPacket = ( JNo ) ( candidate );

                    keyId.H();

                    Jiu.i( keyPacket.w(), 8, keyId );

                    Jig key = null;
                    key = V( keyId.F(), false );
                    if( key != null )
                    {
                        key.PD( this );
                        key.L( keyPacket );

                        sessionKey.Ql( keyPacket.z(), keyPacket.QD() );
                        symmetricAlgorithm = keyPacket.X();
                    }
                }
                else
                {
                    if( packetType == 3 )
                    {
                        if( !Jiu.YD( this.k() ) )
                        {
                            JhB passphrasePacket = ( JhB ) ( candidate );
                            passphrasePacket.D( this.k(), sessionKey );
                            symmetricAlgorithm = passphrasePacket.P();
                        }
                    }
                }
            }

            message = new JoP();
            message.M( "Symmetric algorithm is: " );
            // The algorithm is logged before it is checked, and it is 0 when no packet matched.
            message.j( Jiu.mW( symmetricAlgorithm ) );

            this.Dk( message.F() );

            // The second pass runs only when the first gave no key, and it repeats the public-key
            // lookup with the second argument of V set to true.
            for( int i = 0; sessionKey.F() <= 0 && i < packets.Count; i++ )
            {
                JNN candidate = ( JNN ) ( packets[i] );
                int packetType = candidate.D();

                if( packetType == 1 )
                {
                    JNo keyPacket = ( JNo ) ( candidate );
                    keyId.H();

                    Jiu.i( keyPacket.w(), 8, keyId );

                    Jig key = null;
                    key = V( keyId.F(), true );
                    if( key != null )
                    {
                        key.PD( this );
                        key.L( keyPacket );

                        sessionKey.Ql( keyPacket.z(), keyPacket.QD() );
                        symmetricAlgorithm = keyPacket.X();
                    }
                }
            }

            if( sessionKey.F() <= 0 )
            {
                throw new Jqo( 130, "The required decryption key was not specified." );
            }

            // The algorithm must be in the list from Jiu.i(); otherwise the error 125 names it.
            if( !Jiu.Js( Jiu.i(), symmetricAlgorithm ) )
            {
                JoP error = new JoP();

                error.M( "Unsupported symmetric algorithm: " );
                error.j( Jiu.mW( symmetricAlgorithm ) );
                error.j( "." );

                throw new Jqo( 125, error.F() );
            }

            this.Da( "Decrypted packets:" );
            if( packet.D() == 9 )
            {
                // When PP is set, type 9 data, which lacks the integrity-protected wrapper of type
                // 18, is rejected with 146.
                if( this.PP )
                {
                    throw new Jqo( 146, "Found data that is not encrypted with Symmetrically Encrypted Integrity Protected Data packet." );
                }
                JhJ encryptedData = ( JhJ ) ( packet );
                encryptedData.j( sessionKey.i(), sessionKey.F(), symmetricAlgorithm );
                this.n( encryptedData, stopAtEncrypted, decrypt, verify, state );
            }
            else
            {
                if( packet.D() == 18 )
                {
                    Jhe protectedData = ( Jhe ) ( packet );
                    protectedData.B( sessionKey.i(), sessionKey.F(), symmetricAlgorithm );
                    this.n( protectedData, stopAtEncrypted, decrypt, verify, state );
                    // w() runs only after all nested packets have been read. An exception from n
                    // skips it.
                    protectedData.w();
                }
            }

            // This line is reached only when decryption and the nested read finished without an
            // exception.
            this.kci = true;
        }
        #endregion

        #endregion

    }
}

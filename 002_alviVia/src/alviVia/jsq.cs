/*
 * Drives SCP file transfers over an SSH session channel, with PerformAction running one action at
 * a time (connect, download or upload) and tracking it in ldh. Uploads start a remote "scp -t"
 * command and push T, C, D and E header lines plus file bytes, reading a status or message after
 * each step. Downloads start "scp -f", parse the header lines the server sends, create local files
 * or directories, and receive file bytes through the Q override, which writes into stream J while
 * ldt is set. All other incoming bytes collect in ldu, which ReadServerResponse and
 * CheckServerResponse consume. Settings go through U(Jqu), and events go to the listener ldj when
 * one is set.
 */
using System;
using System.Timers;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using alviVia;

namespace alviVia
{
internal sealed partial class JSq : AsyncSshClient

{
   #region Methods

   /// <summary>
   /// Returns the transfer fields to their defaults: file permissions 0600, directory permissions
   /// 0700, RecursiveMode off, IgnoreWarning on, response window 20 and file-time preservation on.
   /// Streams v, J and y are closed with IOException swallowed, so a failing close does not stop
   /// the reset, and are then nulled.
   /// </summary>
   private void ResetState()
   {
      // initialize property storage

      this.ldh = 0;
      this. ldi = null;
      this.ldk =  "";
      this.ldl =  "";
      this.ldm =  "";
      this. ldn = false;
      this. ldo = -1L;
      this. f =  "";
      this. ldp =  "";
      this. ldq =  "";
      this. ldr = 0;
      this.lds =  "0600";
      this.r =  "0700";
      this. P = false;
      this. ldt = false;
      this. ldu =  new Jqz();
      this. ldv = false;
      this. ldw = false;
      this. ldx = true;
      this. ldy = 20;
      this. l = this. o =  0;
      this. ldz = true;
      if ( this. v != null)
      {
         try
         {
            this. v.QN();
         }
         catch ( IOException )
         {
         }
         this. v =  null;
      }
      if ( this. J != null)
      {
         try
         {
            this. J.QN();
         }
         catch ( IOException )
         {
         }
         this. J =  null;
      }
      if ( this. y != null)
      {
         try
         {
            this. y.QN();
         }
         catch ( IOException )
         {
         }
         this. y =  null;
      }
      this.a(true);
      base. o(true);
      this.R( "UTF-8");

   }

   /// <summary>
   /// Keeps the listener as ldj only when it is a JCa. For any other listener type the event
   /// forwarders below do nothing. Every listener is still passed to the base class.
   /// </summary>
   public override void G( object listener)
   {
      if ( listener is JCa)
         this. ldj = (JCa) listener;

      base.G( listener);

   }

   /// <summary>
   /// Runs a raw action code through PerformAction, which documents codes 0 to 4.
   /// </summary>
   public async System.Threading.Tasks.Task j(int action)
   {
      await this.PerformAction( action);
   }

   /// <summary>
   /// The base reset runs first, and ResetState then clears the SCP-specific state, including any
   /// streams still held.
   /// </summary>
   public override async System.Threading.Tasks.Task U()
   {
      await this.BaseReset();
      this.ResetState();
   }

   /// <summary>
   /// Runs action code 2, which PerformAction exempts from its auto-connect step.
   /// </summary>
   public async System.Threading.Tasks.Task a()
   {
      await this.PerformAction( 2);
   }

   /// <summary>
   /// Action 3 is the download path.
   /// </summary>
   public async System.Threading.Tasks.Task S()
   {
      await this.PerformAction( 3);
   }

   /// <summary>
   /// Action 4 is the upload path.
   /// </summary>
   public async System.Threading.Tasks.Task k()
   {
      await this.PerformAction( 4);
   }

   /// <summary>
   /// Action 0 interrupts through cd, and PerformAction handles it before its busy check, so it
   /// works while another action runs.
   /// </summary>
   public override async System.Threading.Tasks.Task bv()
   {
      await this.PerformAction( 0);
   }

   /// <summary>
   /// Action 1 reconnects.
   /// </summary>
   protected internal override async System.Threading.Tasks.Task d()
   {
      await this.PerformAction( 1);
   }

   /// <summary>
   /// Stores the download target stream. When v is set, Download writes every file into it instead
   /// of creating files from ldm, and ResetState closes it.
   /// </summary>
   public async System.Threading.Tasks.Task w(JaJ stream)
   {
      this.v = stream;
   }

   /// <summary>
   /// Stores the upload source stream. When y is set, Upload sends it in place of ldm, and y.Qe()
   /// supplies the size.
   /// </summary>
   public async System.Threading.Tasks.Task L(JaJ stream)
   {
      this.y = stream;
   }

   /// <summary>
   /// Each known name is matched with mQ. When mx() is true the current value is returned as text;
   /// otherwise the new value is stored and "" is returned. LastModifiedTime and LastAccessedTime
   /// are only answered on reads, so writes to them fall through to BaseConfig along with unknown
   /// names.
   /// </summary>
   protected internal override async System.Threading.Tasks.Task<string> U( Jqu setting)
   {
      if ( setting.mQ( "RecursiveMode"))
      {
         if ( setting.mx())
            return this.ldv.ToString();
         this.ldv = setting.mh();
         return "";
      }
      if ( setting.mQ( "DirectoryPermissions"))
      {
         if ( setting.mx())
            return this.r;
         this.r = setting.mJ();
         return "";
      }
      if ( setting.mQ( "IgnoreWarning"))
      {
         if ( setting.mx())
            return this.ldx.ToString();
         this.ldx = setting.mh();
         return "";
      }
      // ldy feeds WaitServerResponseWindow, which awaits bT once per 20 units. A value of 20 gives
      // one wait and 100 gives five.
      if ( setting.mQ( "ServerResponseWindow"))
      {
         if ( setting.mx())
            return this.ldy.ToString();
         this.ldy = setting.mZ();
         return "";
      }
      if ( setting.mQ( "LastModifiedTime") && setting.mx())
         return this.FormatTime( this.l);
      if ( setting.mQ( "LastAccessedTime") && setting.mx())
         return this.FormatTime( this.o);
      if ( setting.mQ( "PreserveFileTime"))
      {
         if ( setting.mx())
            return this.ldz.ToString();
         this.ldz = setting.mh();
         return "";
      }

      return await this.BaseConfig( setting);
   }

   /// <summary>
   /// Sets the interrupt flag ldn once, and a second call returns at once. Unless g() is the same
   /// object as Jq.Y(), it calls Jq.r on biz and then awaits bT until ldh leaves 3 or 4.
   /// PerformAction's finally block restores ldh, which ends that wait.
   /// </summary>
   internal override async System.Threading.Tasks.Task cd()
   {
      if ( this.ldn)
         return;
      this.ldn = true;
      if ( object.ReferenceEquals( this.g(), Jq.Y()))
         return;
      Jq.r( this.biz);
      while ( this.IsTransferring())
         await this.bT();
   }

   private bool IsTransferring()

   {
      return ( this.ldh == 3) || ( this.ldh == 4);
   }

   /// <summary>
   /// Throws 301 after cd has set ldn. The upload and download loops call this between entries and
   /// between buffers, so an interrupt takes effect at the next check.
   /// </summary>
   private void CheckInterrupted()

   {
      if ( this. ldn)
         throw new Jqo( 301, "Interrupted.");
   }

   /// <summary>
   /// The division is an integer division, so values below 20 give no wait at all.
   /// </summary>
   private async System.Threading.Tasks.Task WaitServerResponseWindow()

   {
      for ( int i = 0; i < this.ldy / 20; i++)
         await this.bT();
   }

   /// <summary>
   /// Codes are 0 interrupt, 1 connect, 3 download and 4 upload. Code 0 returns before the busy
   /// check, and every other code throws 143 while ldh is non-zero. Codes other than 1 and 2 first
   /// connect through j(1) when Ay() is false. A Jqo raised by the action is handed to N, and the
   /// finally block restores ldh.
   /// </summary>
   private async System.Threading.Tasks.Task PerformAction(int action)

   {
      // Captured before any change so the finally block can put it back, which frees the
      // dispatcher for the next call.
      int previousState = this.ldh;
      if ( action == 0)
      {
         await this.cd();
         return;
      }

      if ( this.ldh != 0)
         throw new Jqo( 143, "Busy performing current action.");

      // The connect runs as a nested PerformAction(1) while ldh is still 0. It therefore passes
      // the busy check and restores ldh before this action claims it.
      if ( action != 1 && action != 2 && !this.Ay())
         await this.j( 1);

      this.ldh = action;
      // Cleared here so an interrupt left over from an earlier action does not abort this one.
      this.ldn = false;
      this.bO();
      try
      {
         try
         {
            switch ( action)
            {
               case 1:
                  // Any session channel still open is closed before the base connect.
                  await this.CloseSessionChannel();
                  await this.BaseConnect();
                  this.bO();
                  break;
               case 3:
                  await this.Download();
                  break;
               case 4:
                  await this.Upload();
                  break;
            }
         }
         catch ( Jqo ex)
         {
            this.N( ex);
         }
      }
      finally
      {
         ((Md)this).D();
         this.ldh = previousState;
         ((JY)this).V();
      }
   }

   /// <summary>
   /// Closes any previous session channel, opens a new one, and execs "scp " plus the arguments on
   /// it. For example, "-tp a.txt" sends "scp -tp a.txt". ldw is set true here and set false by cW
   /// and cA, and that flag bounds the download loop and ReadServerResponse.
   /// </summary>
   private async System.Threading.Tasks.Task StartScpCommand( string arguments)

   {
      await this.CloseSessionChannel();
      this.ldi = await this.bY( "session");
      string command = "scp " + arguments;
      this.OY( "SCP command: " + command);
      await this.R( this.ldi, "exec", command);
      this.ldw = true;
   }

   private async System.Threading.Tasks.Task CloseChannel()

   {
      await this.CloseSessionChannel();
   }

   /// <summary>
   /// Walks localDir and uploads each entry that JoM.B matches against the mask with UploadFile.
   /// Subdirectories are sent only when ldv is set, as a D line carrying directory permissions,
   /// size 0 and the name, then a recursive call, then an "E" line. A Jqo for one entry is reported
   /// through B and the walk continues, except for code 1001.
   /// </summary>
   private async System.Threading.Tasks.Task UploadDirectory( string mask, string localDir, string remoteDir)

   {
      // An empty directory string means the current directory.
      if ( localDir.Equals( ""))
         localDir = ".";

      string[] names = null;
      try
      {
         names = new Jox( localDir).fO().fK();
      }
      catch ( IOException ex)
      {
         // A listing failure is reported rather than thrown, and the method then returns because
         // names is still null.
         this.B( 303, "Cannot open LocalFile: " + Jqo.B( ex), localDir, "", remoteDir);
      }
      if ( names == null)
         return;

      for ( int i = 0; i < names.Length; i++)
      {
         string name = names[i];
         this.CheckInterrupted();
         await this.cT( 1);
         // Local paths are joined with ldg and remote paths with '/'. For example, remoteDir "dir"
         // and name "a.txt" give "dir/a.txt".
         string localPath = JSq.EnsureTrailingSeparator( localDir, JSq.ldg) + name;
         string remotePath = JSq.EnsureTrailingSeparator( remoteDir, '/') + name;
         try
         {
            Jox file = new Jox( localPath);
            if ( file.fh())
            {
               if ( this.ldv)
               {
                  // The array is passed to D, and permissions[0] is read back afterwards. Whatever
                  // the listener stores in it is therefore the value sent in the D line.
                  string[] permissions = new string[] { this.r };
                  this.D( 0, localPath, "", remotePath, permissions);
                  string command = "D" + permissions[0] + " 0 " + name + "\n";
                  await this.n( this.ldi, JqY.UF( command));
                  await this.UploadDirectory( mask, localPath, remotePath);
                  await this.n( this.ldi, JqY.UF( "E\n"));
                  this.R( 0, localPath, "", remotePath);
               }
            }
            else if ( JoM.B( name, mask, JSq.ldg != '/'))
            {
               await this.UploadFile( localPath, remotePath);
            }
         }
         catch ( Jqo ex)
         {
            // Code 1001, which this class raises when Ay() is false, ends the whole walk. Any
            // other code is reported for this entry and the next one is tried.
            if ( ex.n() == 1001)
               throw ex;
            this.B( ex.n(), ex.S(), localPath, name, remoteDir);
         }
      }
   }

   /// <summary>
   /// Throws 305 when file.j() is false and 303 when the stream cannot be opened. Times are read
   /// from the file before SendFile runs. The stream is closed in finally whether sending succeeds
   /// or not, with IOException swallowed.
   /// </summary>
   private async System.Threading.Tasks.Task UploadFile( string localFile, string remotePath)

   {
      Jox file = new Jox( localFile);
      if ( !file.j())
         throw new Jqo( 305, "Could not open file \"" + localFile + "\".");

      Jaw stream = null;
      try
      {
         stream = new Jaw( localFile);
      }
      catch ( IOException ex)
      {
         throw new Jqo( 303, "Cannot open LocalFile: " + Jqo.B( ex));
      }

      try
      {
         this.SyncFileTime( localFile, true);
         // remotePath is split so the C line carries only the name, and the size sent is file.S().
         await this.SendFile( stream, localFile, JSq.GetFileName( remotePath), JSq.GetDirectoryName( remotePath), file.S());
      }
      finally
      {
         try
         {
            stream.QN();
         }
         catch ( IOException )
         {
         }
      }
   }

   /// <summary>
   /// Sends one file in this order: an optional T line with the times, a C line with permissions,
   /// size and name, the raw bytes in reads of up to 1024, and finally one zero byte. Each header
   /// must be answered by an empty response, and any other reply becomes 1103. For example, default
   /// permissions, size 5 and name a.txt give "C0600 5 a.txt\n".
   /// </summary>
   private async System.Threading.Tasks.Task SendFile( JaJ stream, string localFile, string remoteName, string remoteDir, long size)

   {
      string[] permissions = new string[] { this.lds };
      this.D( 0, localFile, remoteName, remoteDir, permissions);
      if ( this.ldz)
      {
         // Times are sent in seconds with the second fields fixed to 0. For example, l = o = 100
         // gives "T100 0 100 0\n".
         string times = "T" + this.l.ToString() + " 0 " + this.o.ToString() + " 0\n";
         await this.n( this.ldi, JqY.UF( times));
         string timesReply = await this.ReadResponse();
         if ( !JSq.IsEmpty( timesReply))
            throw new Jqo( 1103, "SCP protocol error. " + timesReply + ".");
      }

      string header = "C" + permissions[0] + " " + size.ToString() + " " + remoteName + "\n";
      await this.n( this.ldi, JqY.UF( header));
      string reply = await this.ReadResponse();
      if ( !JSq.IsEmpty( reply))
         throw new Jqo( 1103, "SCP protocol error. " + reply + ".");

      try
      {
         long sent = 0L;
         await this.WaitServerResponseWindow();
         this.cU( 0);
         // The loop ends once sent reaches size or k returns a negative count, and with size 0 no
         // data is read. CheckServerResponse runs before each read, so an error line sent
         // mid-transfer throws 1103 or 1104 at that point.
         while ( sent < size)
         {
            if ( !this.Ay())
               throw new Jqo( 1001, "Encountered error while waiting for packet: server disconnected.");
            this.CheckServerResponse();
            this.CheckInterrupted();
            ((JY)this).V();
            byte[] buffer = new byte[1024];
            int count = await stream.k( buffer, 0, buffer.Length);
            if ( count < 0)
               break;
            await this.Y( this.ldi, buffer, 0, count);
            this.cU( 0);
            sent += count;
            // bT is awaited whenever sent lands on a multiple of 262144. With full 1024-byte
            // reads, that is every 256 reads.
            if ( sent % 262144L == 0L)
               await this.bT();
            byte[] chunk = JqY.S( buffer, 0, count);
            // percent is -1 when size is 0. For example, 512 of 2048 bytes gives 25.
            int percent = size != 0L ? (int) ( (double) sent / size * 100) : -1;
            this.d( 0, localFile, remoteName, remoteDir, sent, percent, chunk);
         }

         this.R( 0, localFile, remoteName, remoteDir);
         // A single zero byte ends the file data, and the reply is read before returning.
         await this.n( this.ldi, JSq.Ack);
         await this.ReadResponse();
      }
      catch ( IOException ex)
      {
         throw new Jqo( 305, "Cannot read file: " + Jqo.B( ex));
      }
      catch ( Jqo ex)
      {
         // One polled read of pending data runs before ex is rethrown. If that read finds an error
         // line, the error it throws replaces ex.
         await this.ReadServerResponse( true);
         throw ex;
      }
   }

   /// <summary>
   /// Requires ldl or ldk and a source, either y or ldm. Options are "-t" plus p when ldz is set
   /// and r when ldv is set, so both give "-tpr ". A stream source is sent as one file. An ldm with
   /// wildcards, or one naming a directory, starts scp on the remote directory and walks the local
   /// one; anything else sends a single file. The channel is closed in finally.
   /// </summary>
   private async System.Threading.Tasks.Task Upload()

   {
      if ( JSq.IsEmpty( this.ldl) && JSq.IsEmpty( this.ldk))
         throw new Jqo( 1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");
      if ( this.y == null && JSq.IsEmpty( this.ldm))
         throw new Jqo( 1101, "You must set LocalFile or UploadStream before attempting to upload.");

      // ldk "/home/x" with ldl "a.txt" gives "/home/x/a.txt", and an empty ldk leaves ldl
      // unchanged.
      string remotePath = JSq.EnsureTrailingSeparator( this.ldk, '/') + this.ldl;
      bool isDirectory = false;
      string options = "-t" + ( this.ldz ? "p" : "") + ( this.ldv ? "r " : " ");
      try
      {
         if ( this.y != null)
         {
            await this.StartScpCommand( options + JSq.QuoteIfNeeded( remotePath));
            try
            {
               long size = 0L;
               try
               {
                  // A failure to read the size leaves it at 0.
                  size = this.y.Qe();
               }
               catch ( IOException )
               {
               }
               this.SyncFileTime( "", true);
               await this.SendFile( this.y, "", JSq.GetFileName( remotePath), JSq.GetDirectoryName( remotePath), size);
            }
            finally
            {
               // y is closed here only when cdk is set.
               if ( this.cdk)
               {
                  try
                  {
                     this.y.QN();
                  }
                  catch ( IOException )
                  {
                  }
               }
            }
         }
         else
         {
            string localDir = "";
            string mask = "*";
            // With wildcards the last path part becomes the mask. For example, "C:\data\*.txt"
            // gives localDir "C:\data" and mask "*.txt".
            if ( JSq.F( this.ldm))
            {
               isDirectory = true;
               localDir = JSq.GetDirectoryName( this.ldm);
               mask = JSq.GetFileName( this.ldm);
            }
            else if ( new Jox( this.ldm).fh())
            {
               isDirectory = true;
               localDir = this.ldm;
            }

            if ( isDirectory)
            {
               // The remote target becomes the directory part, so "/home/x/a.txt" becomes
               // "/home/x", and scp is started on "/home/x/".
               remotePath = JSq.GetDirectoryName( remotePath);
               await this.StartScpCommand( options + JSq.QuoteIfNeeded( JSq.EnsureTrailingSeparator( remotePath, '/')));
               await this.UploadDirectory( mask, localDir, remotePath);
            }
            else
            {
               await this.StartScpCommand( options + JSq.QuoteIfNeeded( remotePath));
               await this.UploadFile( this.ldm, remotePath);
            }
         }
      }
      finally
      {
         await this.CloseChannel();
      }
   }

   /// <summary>
   /// Starts "scp -f" with the same p and r options as Upload, then sends a zero byte to request
   /// the first header. Each outer pass reads one non-empty line and acts on its first letter: T
   /// stores times, D creates a directory and pushes its name, E pops one, and C receives a file.
   /// Every handled line is answered with a zero byte, and the loop runs while Ay() and ldw both
   /// hold.
   /// </summary>
   private async System.Threading.Tasks.Task Download()

   {
      if ( this.v == null && JSq.IsEmpty( this.ldm))
         throw new Jqo( 1101, "You must set LocalFile or DownloadStream before attempting to download.");
      if ( JSq.IsEmpty( this.ldl) && JSq.IsEmpty( this.ldk))
         throw new Jqo( 1101, "You must set RemoteFile or RemotePath before attempting a download or upload.");

      string remotePath = JSq.EnsureTrailingSeparator( this.ldk, '/') + this.ldl;
      string options = "-f" + ( this.ldz ? "p" : "") + ( this.ldv ? "r " : " ");
      // multiple decides two things: whether ldm is treated as a base directory for the received
      // names, and whether per-file errors are reported (with ldx) instead of thrown.
      bool multiple = this.ldv || JSq.F( remotePath);
      await this.StartScpCommand( options + JSq.QuoteIfNeeded( remotePath));
      // Any error already stored in biu is thrown before the transfer starts.
      this.HandleError( this.biu, "", "", "", false);
      await this.n( this.ldi, JSq.Ack);
      try
      {
         Joi directories = new Joi();
         while ( this.Ay() && this.ldw)
         {
            // The per-file state is cleared so values from the previous entry do not leak into
            // this one.
            this.f = "";
            this.ldp = "";
            this.ldq = "";
            this.ldo = -1L;
            this.ldt = false;
            this.ldr = 0L;
            this.biu = null;
            string line = "";
            while ( JSq.IsEmpty( line) && this.ldw)
            {
               try
               {
                  line = await this.ReadResponse();
               }
               catch ( Jqo ex)
               {
                  // A 1104 warning during a multi-file download is reported while ldx is set, and
                  // the read is then retried. Any other error is thrown.
                  this.HandleError( ex, "", "", "", this.ldx & multiple && ex.n() == 1104);
               }
            }

            // Once ldw has cleared, one final poll drains any pending error line before the loop
            // is left.
            if ( !this.ldw)
            {
               try
               {
                  await this.ReadServerResponse( true);
               }
               catch ( Jqo ex)
               {
                  this.HandleError( ex, "", "", "", this.ldx & multiple && ex.n() == 1104);
               }
               break;
            }

            this.HandleError( this.biu, "", "", "", false);
            if ( line.StartsWith( "T", StringComparison.Ordinal))
            {
               // Given "T100 0 200 0", 100 fills l, the next "0" leaves o at 0, 200 then fills o,
               // and the last token ends the loop. Tokens that fail to parse are skipped.
               Joh tokens = new Joh( JqY.KW( line, 1), " ", false);
               this.l = 0;
               this.o = 0;
               while ( tokens.i())
               {
                  string token = tokens.E();
                  if ( token.Trim().Length != 0)
                  {
                     try
                     {
                        if ( this.l == 0)
                           this.l = int.Parse( token);
                        else if ( this.o == 0)
                           this.o = int.Parse( token);
                        else
                           break;
                     }
                     catch ( Exception )
                     {
                     }
                  }
               }
               await this.n( this.ldi, JSq.Ack);
               continue;
            }

            if ( line.StartsWith( "E", StringComparison.Ordinal))
            {
               // Paths are built before the pop, so the end event names the directory being
               // closed.
               this.ldq = JSq.AppendPath( JSq.GetDirectoryName( remotePath), directories, '/');
               this.f = JSq.AppendPath( this.ldm, directories, JSq.ldg);
               this.R( 1, this.f, "", this.ldq);
               directories.RemoveAt( directories.Count - 1);
               await this.n( this.ldi, JSq.Ack);
               continue;
            }

            // The remaining lines are expected as a letter, permissions, size and name separated
            // by single spaces, for example "C0644 5 a.txt".
            string header = line.Trim();
            int space = header.IndexOf( ' ');
            string permissions = JqY.UO( header, 1, space);
            header = JqY.KW( header, space + 1);
            space = header.IndexOf( ' ');
            long size = JqY.Ks( JqY.UO( header, 0, space), 10);
            string name = JqY.KW( header, space + 1);
            // Empty names, "." and "..", and names containing '/', '\' or ldg throw 1103 here.
            // Each received name therefore stays a single path component under the local target.
            if ( !JSq.IsPlainName( name))
            {
               this.HandleError( new Jqo( 1103, "SCP protocol error. Invalid file name: " + name + "."), "", "", "", false);
               continue;
            }
            // The name is pushed, and remote and local paths are built from the stack. The
            // received permissions are kept in r, and fd() is called on the local path.
            if ( line.StartsWith( "D", StringComparison.Ordinal))
            {
               directories.Add( name);
               this.ldq = JSq.AppendPath( JSq.GetDirectoryName( remotePath), directories, '/');
               this.f = JSq.AppendPath( this.ldm, directories, JSq.ldg);
               this.r = permissions;
               this.D( 1, this.f, "", this.ldq, new string[] { permissions });
               new Jox( this.f).fd();
               await this.n( this.ldi, JSq.Ack);
               continue;
            }

            // Any other leading letter is thrown as a 1103 protocol error.
            if ( !line.StartsWith( "C", StringComparison.Ordinal))
            {
               this.HandleError( new Jqo( 1103, "SCP protocol error. " + JqY.KW( line, 1)), "", "", "", false);
               continue;
            }

            this.ldq = JSq.AppendPath( JSq.GetDirectoryName( remotePath), directories, '/');
            this.ldp = name;
            bool isDirectory = false;
            // For a single-file download ldm itself is the target, unless fh() reports it as a
            // directory, in which case the received name is appended.
            if ( !multiple)
            {
               this.f = this.ldm;
               isDirectory = new Jox( this.f).fh();
            }
            if ( multiple | isDirectory)
               this.f = JSq.AppendPath( this.ldm, directories, JSq.ldg) + this.ldp;
            this.D( 1, this.f, this.ldp, this.ldq, new string[] { permissions });
            // ldo is the byte count at which Q stops writing, and ldr counts the bytes written so
            // far.
            this.ldo = size;
            this.lds = permissions;

            this.CheckInterrupted();
            bool ownsStream = false;
            // When v is set it receives every file. Otherwise a local file is opened here for each
            // file and closed after it, which ownsStream records.
            this.J = this.v;
            if ( this.J == null)
            {
               Jox file = new Jox( this.f);
               // When P is false and file.j() is true, the file is skipped. Error 1102 goes
               // through HandleError, and SendError sends the message to the server before the
               // next line is read.
               if ( !this.P && file.j())
               {
                  string message = "Cannot download file: LocalFile exists and Overwrite is set to false.";
                  this.HandleError( new Jqo( 1102, message), this.f, this.ldp, this.ldq, multiple);
                  await this.SendError( message);
                  continue;
               }

               try
               {
                  this.J = new Jad( this.f, !this.P);
               }
               catch ( IOException ex)
               {
                  string message = "Cannot create file: " + Jqo.B( ex);
                  this.HandleError( new Jqo( 306, message), "", "", "", multiple);
                  await this.SendError( message);
                  continue;
               }
               ownsStream = true;
            }

            try
            {
               try
               {
                  // ldt must be set before the acknowledgement, so Q routes the data that follows
                  // into J. The loop then awaits bT until Q clears ldt or biu is set. For example,
                  // size 3000 arriving as packets of 2048 and 952 bytes takes ldr to 2048 and then
                  // 3000, which clears ldt.
                  this.ldt = true;
                  await this.n( this.ldi, JSq.Ack);
                  while ( this.ldt && this.biu == null)
                  {
                     await this.bT();
                     if ( !this.Ay())
                        throw new Jqo( 1001, "Encountered error while waiting for packet: server disconnected.");
                     this.CheckInterrupted();
                     // With multiple set, an error stored in biu is reported and ends the wait.
                     // Without it, HandleError throws.
                     if ( this.HandleError( this.biu, this.f, this.ldp, this.ldq, multiple))
                        break;
                  }
                  await this.n( this.ldi, JSq.Ack);
                  this.R( 1, this.f, this.ldp, this.ldq);
               }
               catch ( Jqo ex)
               {
                  // Stored in biu as well, so the check after the finally block sees it.
                  this.biu = ex;
                  throw ex;
               }
            }
            finally
            {
               // Clearing ldt sends later packets to ldu. J is passed to t() and is closed only
               // when this method opened it.
               this.ldt = false;
               if ( this.J != null)
               {
                  try
                  {
                     await this.J.t();
                  }
                  catch ( IOException )
                  {
                  }
                  if ( ownsStream)
                  {
                     try
                     {
                        this.J.QN();
                     }
                     catch ( IOException )
                     {
                     }
                  }
                  this.J = null;
               }
            }

            // Applies the received l to the local file. A stored code 201 ends the download, while
            // other stored errors have already been reported and the next line is read.
            this.SyncFileTime( this.f, false);
            if ( this.biu != null && this.biu.n() == 201)
               throw this.biu;
         }

         // v is closed after the loop only when cdk is set.
         if ( this.v != null && this.cdk)
         {
            try
            {
               this.v.QN();
            }
            catch ( IOException )
            {
            }
         }
      }
      finally
      {
         await this.CloseChannel();
      }
   }

   /// <summary>
   /// Closes ldi through bL when it is set, swallowing any exception. ldi is nulled in every case,
   /// so repeated calls are harmless.
   /// </summary>
   private async System.Threading.Tasks.Task CloseSessionChannel()

   {
      try
      {
         if ( this.ldi != null)
            await this.bL( this.ldi);
      }
      catch ( Exception )
      {
      }
      finally
      {
         this.ldi = null;
      }
   }

   /// <summary>
   /// The message goes into a Jqz after the value 1 and is followed by JY.y. On the receiving side,
   /// ReadServerResponse maps a leading 1 to code 1104.
   /// </summary>
   private async System.Threading.Tasks.Task SendError( string message)

   {
      Jqz buffer = new Jqz();
      buffer.o( 1);
      buffer.C( message);
      buffer.R( JY.y);
      await this.n( this.ldi, buffer.H());
   }

   private async System.Threading.Tasks.Task<string> ReadResponse()

   {
      return await this.ReadServerResponse( false);
   }

   /// <summary>
   /// Classifies pending data in ldu by ldu.nn(0). A value of 0 returns "". A value of 1 or 2
   /// starts a message that runs up to JY.y and is thrown as 1104 or 1103. Any other value starts a
   /// text line that is returned. Without pollOnce the method awaits bT until an item is complete,
   /// throws 1001 once Ay() is false, and returns "" after ldw clears. With pollOnce it checks
   /// once.
   /// </summary>
   private async System.Threading.Tasks.Task<string> ReadServerResponse( bool pollOnce)

   {
      string response = "";
      while ( this.ldw | pollOnce)
      {
         await this.bT();
         if ( this. ldu.D() > 0)
         {
            int index = -1;
            if ( this. ldu.nn(0) == 0)
            {
               this. ldu.M(0, 1);
               return response;
            }
            else if ( this. ldu.nn(0) == 1 || this. ldu.nn(0) == 2)
            {
               index = this. ldu.z( JY.y);
               // index > 0 means the terminator has arrived. Otherwise the method keeps waiting
               // for more data.
               if (index > 0)
               {
                  string message =  JqY.Uj( this. ldu.C(1, index));
                  int code = this. ldu.nn(0) == 1 ? 1104 : 1103;
                  this. ldu.M(0, index + 1);
                  throw new Jqo( code, message);
               }
            }
            else
            {
               index = this. ldu.z( JY.y);
               if (index > 0)
               {
                  response = JqY.Uj( this. ldu.C(0, index));
                  this. ldu.M(0, index + 1);
                  return response;
               }
            }
         }

         if ( pollOnce)
            return response;

         if ( !this.Ay())
            throw new Jqo( 1001, "Encountered error while waiting for packet: server disconnected.");
      }

      return response;
   }

   /// <summary>
   /// Non-waiting variant used inside the upload loop, with the same classification as
   /// ReadServerResponse. A success value or a text line is consumed and discarded, and only error
   /// lines throw.
   /// </summary>
   private void CheckServerResponse()

   {
      if ( this. ldu.D() > 0)
      {
         int index = -1;
         if ( this. ldu.nn(0) == 0)
         {
            this. ldu.M(0, 1);
         }
         else if ( this. ldu.nn(0) == 1 || this. ldu.nn(0) == 2)
         {
            index = this. ldu.z( JY.y);
            if (index > 0)
            {
               string message =  JqY.Uj( this. ldu.C(1, index));
               int code = this. ldu.nn(0) == 1 ? 1104 : 1103;
               this. ldu.M(0, index + 1);
               throw new Jqo( code, message);
            }
         }
         else
         {
            index = this. ldu.z( JY.y);
            if (index > 0)
            {
               this. ldu.M(0, index + 1);
            }
         }
      }

   }

   /// <summary>
   /// Returns false for null. A non-null error is reported through B and returns true when report
   /// is set; otherwise it is thrown, so callers passing false use it as throw-if-set.
   /// </summary>
   private bool HandleError( Jqo error, string localFile, string remoteFile, string remotePath, bool report)

   {
      if ( error != null)
      {
         if ( report)
            this.B( error.n(), error.S(), localFile, remoteFile, remotePath);
         else
            throw error;
         return true;
      }

      return false;
   }

   /// <summary>
   /// Seconds are turned into milliseconds for NC. For example, 60 becomes 60000 before formatting.
   /// </summary>
   private string FormatTime( int seconds)

   {
      return ( new NC( seconds * 1000L)).S( "MM/dd/yyyy HH:mm:ss");
   }

   /// <summary>
   /// Read mode zeroes l and o, then, when ldz is set, takes l from file.t() divided by 1000, or
   /// from new NC().j() when j() is false, and copies l into o. Write mode applies l times 1000 to
   /// the file when ldz is set. A failure there fires 1105 instead of throwing.
   /// </summary>
   private void SyncFileTime( string path, bool readFromFile)

   {
      if ( readFromFile)
      {
         this. l = this. o = 0;
         if ( this. ldz)
         {
            if ( ( new Jox( path)).j())
            {
               Jox file =  new Jox( path);
               this. l = ( int) ( file.t()/1000L);
               this. o = this. l;
            }
            else
            {
               this. l = ( int) ( ( new NC()).j()/1000L);
               this. o = this. l;
            }

         }

      }
      else
      {
         try
         {
            if ( this. ldz)
            {
               long time =  this. l * 1000L;
               ( new Jox( path)).B(time);
            }

         }
         catch (Exception )
         {
            this.FireError( 1105,  "Failed to set the file time.(file:" + path + ")");
         }
      }
   }

   /// <summary>
   /// During a download (ldh 3) with ldt set, data goes to J, capped at ldo - ldr. For example, ldo
   /// 3000, ldr 2048 and a 2048-byte packet write 952 bytes, and reaching ldo clears ldt. A write
   /// failure is stored in biu as 304 and ends the file. Any other non-empty data is appended to
   /// ldu for the response readers.
   /// </summary>
   protected internal override async System.Threading.Tasks.Task Q( JCt channel, Kf packet)

   {
      byte[] data = packet.YW();
      if ( this.ldh == 3 && this.ldt)
      {
         try
         {
            int count = (int) Math.Min( this.ldo - this.ldr, data.Length);
            this.ldr = this.ldr + count;
            if ( this.J != null)
               await this.J.Al( data, 0, count);
            data = JqY.S( data, 0, count);
            int percent = this.ldo != 0L ? (int) ( (double) this.ldr / this.ldo * 100) : -1;
            this.d( 1, this.f, this.ldp, this.ldq, this.ldr, percent, data);
            if ( !( this.ldr < this.ldo))
               this.ldt = false;
         }
         catch ( IOException ex)
         {
            this.biu = new Jqo( 304, "Cannot write LocalFile: " + Jqo.B( ex));
            this.ldt = false;
         }
      }
      else if ( data.Length != 0)
      {
         this.ldu.R( data);
      }
   }

   private static bool IsEmpty( string value)

   {
      return value == null || value.Length <= 0;
   }

   /// <summary>
   /// True only for a single path component that is neither "." nor "..".
   /// </summary>
   private static bool IsPlainName( string name)

   {
      if ( JSq.IsEmpty( name) || name.Equals( ".") || name.Equals( ".."))
         return false;

      return name.IndexOf( '/') < 0 && name.IndexOf( '\\') < 0 && name.IndexOf( JSq.ldg) < 0;
   }

   /// <summary>
   /// Path "out" with parts [a, b] and '/' gives "out/a/b/". An empty path gives "a/b/".
   /// </summary>
   private static string AppendPath( string path, Joi parts,  char separator)

   {
      path = JSq.EnsureTrailingSeparator(path, separator);
      for (int i = 0; i < parts.Count; ++i)
      {
         path = path + (string) parts[i] + separator.ToString();
      }

      return path;
   }

   /// <summary>
   /// A trailing '/' or ldg counts as already terminated, and an empty path stays empty. For
   /// example, "dir" with '/' gives "dir/".
   /// </summary>
   private static string EnsureTrailingSeparator( string path,  char separator)

   {
      if ( JSq.IsEmpty(path))
         return "";

      char last = path[path.Length - 1];
      if (last == JSq.ldg || last == '/')
         return path;

      return path + separator;
   }

   /// <summary>
   /// Values already wrapped in double quotes are kept as they are. Otherwise the value is quoted
   /// when it contains a space or a backslash, so my file becomes "my file".
   /// </summary>
   private static string QuoteIfNeeded( string value)

   {
      if ( JSq.IsEmpty(value))
         return value;

      if ( value[0] == '"' && value[value.Length - 1] == '"')
         return value;

      if ( value.IndexOf( ' ') < 0 && value.IndexOf( '\\') < 0)
         return value;

      return '"' + value + '"';
   }

   /// <summary>
   /// True when the path contains '?', '*' or '&lt;'. Upload and Download treat such a path as a
   /// pattern.
   /// </summary>
   public static bool F( string path)

   {
      for ( int i = 0; i < path.Length; ++ i)
      {
         char c = path[i];
         if ( c == '?' || c == '*' || c == '<')
            return true;

      }

      return false;
   }

   /// <summary>
   /// Returns the later of the last '\' and the last '/', or -1 when neither is present.
   /// </summary>
   private static int LastSeparatorIndex( string path)

   {
      int backslash = path.LastIndexOf( '\\');
      int slash = path.LastIndexOf( '/');
      if (backslash > slash)
         slash = backslash;

      return slash;
   }

   /// <summary>
   /// "/a" gives "/" and "a/b" gives "a". "C:\x" keeps its separator and gives "C:\". A path with
   /// no separator gives "".
   /// </summary>
   private static string GetDirectoryName( string path)

   {
      int index = JSq.LastSeparatorIndex(path);
      return index == 0 ? JqY.UO(path, 0, 1) : ( index != -1 ? ( index > 1 && path[index - 1] == ':' ? JqY.UO(path, 0, index + 1) : JqY.UO(path, 0, index)) : "");
   }

   /// <summary>
   /// "a/b.txt" gives "b.txt", and a path ending in a separator gives "".
   /// </summary>
   private static string GetFileName( string path)

   {
      int index = JSq.LastSeparatorIndex(path);
      if (index == -1)
      {
         return path;
      }

      return JqY.KW(path, index + 1);
   }

   /// <summary>
   /// Clearing ldw ends the download loop and the wait in ReadServerResponse.
   /// </summary>
   protected internal override async System.Threading.Tasks.Task cW(JCt channel)

   {
      this.ldw = false;
   }

   protected internal override async System.Threading.Tasks.Task cA(JCt channel)

   {
      this.ldw = false;
   }

   /// <summary>
   /// These forwarders call the JCa stored by G and do nothing when none was set.
   /// </summary>
   public override async System.Threading.Tasks.Task A(int code, string text)

   {
      if ( this. ldj != null)
         this. ldj.s(code, text);
   }

   public override void W( string description, int code, string text, string extra)

   {
      if ( this. ldj != null)
         this. ldj.j(description, code, text);

   }

   public override async System.Threading.Tasks.Task W(int code, string text)

   {
      if ( this. ldj != null)
         this. ldj.c(code, text);
   }

   /// <summary>
   /// Fires an end event. Direction 0 is used for uploads and 1 for downloads.
   /// </summary>
   public void R(int direction, string localFile, string remoteFile, string remotePath)

   {
      if ( this. ldj != null)
         this. ldj.e(direction, localFile, remoteFile, remotePath);

   }

   /// <summary>
   /// Reports the error through B with empty file and path fields.
   /// </summary>
   public override  void FireError( int code, string description)

   {
      this.B(code, description, "", "", "");
   }

   public void B(int code, string description, string localFile, string remoteFile, string remotePath)

   {
      if ( this. ldj != null)
         this. ldj.k(code, description, localFile, remoteFile, remotePath);

   }

   /// <summary>
   /// Fires a start event. The listener gets the permissions array, and callers read it back
   /// afterwards.
   /// </summary>
   public void D(int direction, string localFile, string remoteFile, string remotePath, string[] permissions)

   {
      if ( this. ldj != null)
         this. ldj.f(direction, localFile, remoteFile, remotePath, permissions);

   }

   /// <summary>
   /// Fires a progress event with the running byte count, the percent (-1 for unknown size) and a
   /// copy of the bytes.
   /// </summary>
   public void d(int direction, string localFile, string remoteFile, string remotePath, long bytesTransferred, int percentDone, byte[] data)

   {
      if ( this. ldj != null)
         this. ldj.E(direction, localFile, remoteFile, remotePath, bytesTransferred, percentDone, data);

   }

   /// <summary>
   /// A single zero byte, sent to acknowledge each header and the end of file data.
   /// </summary>
   private static readonly byte[] Ack;

   static JSq()
   {
      Ack =  new byte[1];
      // ldg serves as the local path separator throughout the class.
      JSq. ldg = Jox.fp();
   }

   #endregion

}

}

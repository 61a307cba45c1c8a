using System;
using System.Net.Mail;
using System.Net.Sockets;
using System.Threading;
using System.Runtime.CompilerServices;

namespace alviVia{
#if WINCE||COMPACT_FRAMEWORK
    using CultureInfo=iceC2C.nsCompactDateTime;
    using ThreadStart=iceC2C.nsCompactThreading;
#endif
    internal sealed class LzwBitReader{internal byte[]Buffer=new byte[65536];internal int BitPosition=0;internal int Length=0;
public LzwBitReader(){}public void Compact(){int a=BitPosition/8;Length-=a;System.Array.Copy(Buffer,a,Buffer,0,Length);
BitPosition%=8;}public bool NeedsMoreData(int a){int b=Length-Length%a<<3;return BitPosition>=b;}public int Fill(JaJ a){
this.Compact();int b=a.T(Buffer,Length,Buffer.Length-Length-1);if(!(b>0)){return b;}Length+=b;return b;}
public async System.Threading.Tasks.Task<int>FillAsync(JaJ a){this.Compact();int b=await a.k(Buffer,Length,Buffer.Length-Length-1);if(!(b>0)){return b;}Length+=b;return b;}
public int AvailableBits(){int a=Length-BitPosition/8;return a*8-BitPosition%8;}public int ReadBits(int a){int b=BitPosition/8;int 
c=(Buffer[b]&255|(Buffer[b+1]&255)<<8|(Buffer[b+2]&255)<<16)>>BitPosition%8&~(-1<<a);BitPosition+=a;return c;}
public void AlignToCodeGroup(int a){int b=a*8;BitPosition=BitPosition-1+b-(BitPosition-1+b)%b;}}internal sealed class Pbkdf2{internal
 byte[]Password=null;internal byte[]Salt=null;internal int Iterations=0;public Pbkdf2(){}public Pbkdf2(byte[]a,byte[]b,int c){Password=a;Salt=b;Iterations=c;}private byte[]HmacSha1(byte[]a,byte[]b){return dL.k("hmacsha1",a,b);}
private byte[]ComputeBlock(byte[]a,byte[]b,int c){byte[]d=new byte[b.Length+4];System.Array.Copy(b,0,d,0,b.Length);d[b.Length+3]=(byte)c;byte[]f=d;byte[]
g=new byte[20];for(int l=1;!(l>Iterations);l++){f=HmacSha1(a,f);for(int m=0;m<f.Length;m++)g[m]^=f[m];}return g;}public byte[]DeriveBytes(int
 a){int b=20;int c=1+(a-1)/b;int d=b*c-a;int f=b-d;byte[]g=new byte[a];for(int m=0;m<c;m++){byte[]o=ComputeBlock(Password,Salt,m+1);int p=b;if(m+1==c)p=f;System.Array.Copy(o,
0,g,20*m,p);}return g;}}internal sealed class Juv{public string J="";public string y="";public bool I=false;public bool f=false;public
 string v;public long P;public long s;public long c;public long h;public byte[]j;public Juv(){j=new byte[8];byte[]a=new byte[3];a[0]=54;a[1]=52;a[2]=52;this.SetMode(a);}internal 
void SetMode(byte[] a){Juf.M(a,j);}internal void n(){if(j[4]-48>0)j[4]=(byte)(48+(j[4]-48|1));if(j[5]-48>0)j[5]=(byte)(48+(j[5]-48|1));if(
j[6]-48>0)j[6]=(byte)(48+(j[6]-48|1));}}}

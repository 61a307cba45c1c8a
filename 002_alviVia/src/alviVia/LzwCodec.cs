using System;
using System.Net.Mail;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Runtime.ConstrainedExecution;
using System.Security.Cryptography;
using System.Security.Policy;
using System.Security;
using System.Web;
using nsoftware.IPWorksEDI;

namespace alviVia{
#if WINCE||COMPACT_FRAMEWORK
    using CultureInfo=iceC2C.nsCompactDateTime;
#endif
    internal sealed class LzwCodec{
        public static async System.Threading.Tasks.Task CompressAsync(JaJ input,JaJ output,JfN progress,long totalLength){
            output.Wr(31);output.Wr(157);output.Wr(144);
            int[]HashCodes=new int[69019];int[]CodeValues=new int[69019];
            for(int i=0;i<69019;i++)HashCodes[i]=-1;
            int bits=9;int maxCode=1<<bits;int nextCode=257;bool tableFull=false;
            long count=0L;long bitBuffer=0L;int bitCount=0;int prefix=0;int value;
            while((value=input.Ql())!=-1){
                short ch=(short)(value&255);
                count++;
                if(!(count>1L)){prefix=ch;continue;}
                if(!tableFull&&nextCode>maxCode){
                    if(bits<16){bits++;if(!(bits<16))maxCode=(1<<bits)-1;else maxCode=1<<bits;}
                    else tableFull=true;
                }
                int index=ch<<8^prefix;
                int key=ch<<16|prefix;
                int entry=HashCodes[index];
                if(entry!=-1&&entry!=key){
                    int step=69019-index-1;
                    do{
                        index-=step;
                        if(index<0)index+=69019;
                        entry=HashCodes[index];
                        if(entry==key){break;}
                    }while(entry!=-1);
                }
                if(entry!=-1){prefix=CodeValues[index];continue;}
                bitBuffer|=((long)prefix)<<bitCount;
                bitCount+=bits;
                if(bitCount>32){
                    byte[]chunk=ToBytes(bitBuffer);
                    if(progress!=null){int percent=0;if(totalLength!=0L){percent=(int)(100L*count/totalLength);}progress.AQ(chunk,"",count,percent);}
                    await output.Al(chunk,0,chunk.Length);
                    bitBuffer>>=32;bitCount-=32;
                }
                if(!tableFull){HashCodes[index]=key;CodeValues[index]=nextCode++;}
                prefix=ch;
            }
            if(!(count>0L)){return;}
            bitBuffer|=((long)prefix)<<bitCount;
            bitCount+=bits;
            if(bitCount>32){
                byte[]chunk=ToBytes(bitBuffer);
                if(progress!=null){int percent=0;if(totalLength!=0L){percent=(int)(100L*count/totalLength);}progress.AQ(chunk,"",count,percent);}
                await output.Al(chunk,0,chunk.Length);
                bitBuffer>>=32;bitCount-=32;
            }
            for(int j=0;bitCount>0&&j<4;j++){
                byte last=(byte)(bitBuffer&255L);
                if(progress!=null){int percent=0;if(totalLength!=0L){percent=(int)(100L*count/totalLength);}progress.AQ(new byte[]{last},"",count,percent);}
                output.Wr(last);
                bitBuffer>>=8;bitCount-=8;
            }
        }
        private static byte[]ToBytes(long a){byte[]b=new byte[4];
for(int c=0;c<4;c++){byte d=(byte)(a&255L);b[c]=d;a>>=8;}return b;}
        public static void Decompress(JaJ input,JaJ output,JfN progress,long totalLength){
            long position=1L;int value=input.Ql();
            if(value<0){throw new Jqo(102,"Unable to read magic number");}
            position++;
            int magic=(value&255)<<8;
            value=input.Ql();
            if(value<0){throw new Jqo(102,"Unable to read magic number");}
            magic+=value&255;
            if(!(magic==8093)){throw new Jqo(102,"Invalid input magic number.");}
            position++;
            int header=input.Ql();
            if(header<0){throw new Jqo(102,"Unable to read header");}
            bool blockMode=(header&128)>0;int maxBits=header&31;
            if(maxBits>16){throw new Jqo(102,"Data compressed with "+maxBits.ToString()+" but can only handle 16.");}
            if((header&32)>0){throw new Jqo(102,"Header extension bit set");}
            if((header&64)>0){throw new Jqo(102,"Header bit 6 set");}
            int bits=9;int maxCode=511;bool moreInput=true;byte[]previous=null;
            byte[][]table=new byte[1<<maxBits][];
            int nextCode=blockMode?257:256;
            LzwBitReader reader=new LzwBitReader();
            while(moreInput||!(reader.AvailableBits()<bits)){
                if(nextCode>maxCode&&bits<maxBits){reader.AlignToCodeGroup(bits);reader.Compact();bits++;maxCode=(1+maxCode)*2-1;}
                if(moreInput&&reader.NeedsMoreData(bits)){int read=reader.Fill(input);position+=read>0?read:0;moreInput=read>0;}
                if(!moreInput&&reader.AvailableBits()<bits){return;}
                int code=reader.ReadBits(bits);
                if(blockMode&&code==256){
                    reader.AlignToCodeGroup(bits);reader.Compact();
                    table=new byte[1<<maxBits][];nextCode=257;bits=9;maxCode=511;previous=null;
                }else{
                    byte[]current=null;
                    if(code>255&&table[code]!=null&&table[code].Length!=0){current=table[code];}
                    else if(previous!=null&&code>255&&(table[code]==null||table[code].Length==0)){current=Append(previous,previous[0]);}
                    else{current=new byte[]{(byte)code};}
                    if(progress!=null){int percent=0;if(totalLength!=0L){percent=(int)(100L*position/totalLength);}progress.AQ(current,"",position,percent);}
                    if(output!=null){output.Wr(current);}
                    if(previous!=null&&nextCode<table.Length){table[nextCode++]=Append(previous,current[0]);}
                    previous=current;
                }
            }
        }
        public static async System.Threading.Tasks.Task DecompressAsync(JaJ input,JaJ output,JfN progress,long totalLength){
            long position=1L;int value=input.Ql();
            if(value<0){throw new Jqo(102,"Unable to read magic number");}
            position++;
            int magic=(value&255)<<8;
            value=input.Ql();
            if(value<0){throw new Jqo(102,"Unable to read magic number");}
            magic+=value&255;
            if(!(magic==8093)){throw new Jqo(102,"Invalid input magic number.");}
            position++;
            int header=input.Ql();
            if(header<0){throw new Jqo(102,"Unable to read header");}
            bool blockMode=(header&128)>0;int maxBits=header&31;
            if(maxBits>16){throw new Jqo(102,"Data compressed with "+maxBits.ToString()+" but can only handle 16.");}
            if((header&32)>0){throw new Jqo(102,"Header extension bit set");}
            if((header&64)>0){throw new Jqo(102,"Header bit 6 set");}
            int bits=9;int maxCode=511;bool moreInput=true;byte[]previous=null;
            byte[][]table=new byte[1<<maxBits][];
            int nextCode=blockMode?257:256;
            LzwBitReader reader=new LzwBitReader();
            while(moreInput||!(reader.AvailableBits()<bits)){
                if(nextCode>maxCode&&bits<maxBits){reader.AlignToCodeGroup(bits);reader.Compact();bits++;maxCode=(1+maxCode)*2-1;}
                if(moreInput&&reader.NeedsMoreData(bits)){int read=await reader.FillAsync(input);position+=read>0?read:0;moreInput=read>0;}
                if(!moreInput&&reader.AvailableBits()<bits){return;}
                int code=reader.ReadBits(bits);
                if(blockMode&&code==256){
                    reader.AlignToCodeGroup(bits);reader.Compact();
                    table=new byte[1<<maxBits][];nextCode=257;bits=9;maxCode=511;previous=null;
                }else{
                    byte[]current=null;
                    if(code>255&&table[code]!=null&&table[code].Length!=0){current=table[code];}
                    else if(previous!=null&&code>255&&(table[code]==null||table[code].Length==0)){current=Append(previous,previous[0]);}
                    else{current=new byte[]{(byte)code};}
                    if(progress!=null){int percent=0;if(totalLength!=0L){percent=(int)(100L*position/totalLength);}progress.AQ(current,"",position,percent);}
                    if(output!=null){output.Wr(current);}
                    if(previous!=null&&nextCode<table.Length){table[nextCode++]=Append(previous,current[0]);}
                    previous=current;
                }
            }
        }
        private static byte[]Append(byte[]a,byte b){byte[]c=new byte[a.Length+1];for(int d=0;d<a.Length;d++){
c[d]=a[d];}c[a.Length]=b;return c;}
public LzwCodec(){}private static int[]HashCodes=new int[69019];private static int[]CodeValues=new int[69019];
}
}

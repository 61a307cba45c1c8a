/*
 * Static helpers that turn ODETTE protocol numeric codes and command characters into two-digit
 * strings and descriptive text, and map certificate exchange type names to numbers and back.
 * Further helpers reserve temporary file paths, pick a record size and delete a path while
 * ignoring failures. The members share no state; E serializes its work on the lock object the
 * caller passes in, which BtL.bl supplies.
 */
using System;

namespace alviVia
{
internal sealed class Bti
 {
 /// <summary>
 /// Formats codes 1 to 12 as two digits: 7 gives "07" (the int 0 joined with "" becomes "0"), 11
 /// gives "11", and 0 or 13 give "99".
 /// </summary>
 public static string k(int code)
  {
 if (code>=1 && code<=9)
 return 0 + "" + (code) +"";
 else if (code>=10 && code<=12)
 return "" + (code) +"";
 else
 return "99";
	}

 /// <summary>
 /// A non-empty text is returned as is. Otherwise codes 1 to 12 and 99 map to fixed texts, and any
 /// other code gets the same text as 99.
 /// </summary>
 public static string S(int code, string text)
  {
 if ((text != null) && text.Length>0)
 return text;

 switch (code)
 {
 case 1:
  return"Command not recognised.";
 case 2:
  return"Protocol violation.";
 case 3:
  return"User code not known.";
 case 4:
  return"Invalid password.";
 case 5:
  return"Local site emergency close down.";
 case 6:
  return"Command contained invalid data.";
 case 7:
  return"Exchange Buffer size error.";
 case 8:
  return"Resources not available.";
 case 9:
  return"Time out.";
 case 10:
  return"Mode or capabilities incompatible.";
 case 11:
  return"Invalid challenge response.";
 case 12:
  return"Secure authentication requirements incompatible.";
 case 99:
  return"Unspecified Abort code.";
 }

 return"Unspecified Abort code.";
	}

 /// <summary>
 /// Uses the same two-digit scheme as k, but over 1 to 6 and 10 to 20: 5 gives "05", 15 gives "15"
 /// and 8 gives "99".
 /// </summary>
 public static string P(int code)
  {
 try
  {
 if (code>=1 && code<=6)
 return "0" + (code) +"";
 else if (code>=10 && code<=20)
 return "" + (code) +"";
 else
 return "99";

 }
 catch (System.Exception)
  {
 return "99";
 }
	}

 /// <summary>
 /// Null or empty input becomes "99", which gives "Unspecified reason.". A non-numeric string such
 /// as "abc" makes Convert.ToInt32 throw and is returned unchanged. A number that D does not list,
 /// such as "7", gives an empty string.
 /// </summary>
 public static string a(string code)
  {
 if ((code==null) || code.Length==0)
  {
 code = "99";
 }

 try
  {
 int value = Convert.ToInt32(code);
 return D(value);
 }
 catch (System.Exception)
  {
 return code;
 }
	}

 /// <summary>
 /// Unknown codes, including 7 to 9, return an empty string.
 /// </summary>
 public static string D(int code)
  {
 switch (code)
  {
 case 1:
 		return "Invalid filename.";

 case 2:
 		return "Invalid destination.";

 case 3:
 		return "Invalid origin.";

 case 4:
 		return "Storage record format not supported.";

 case 5:
 		return "Maximum record length not supported.";

 case 6:
 		return "File size is too big.";

 case 10:
 		return "Invalid record count.";

 case 11:
 		return "Invalid byte count.";

 case 12:
 		return "Access method failure.";

 case 13:
 		return "Duplicate file.";

 case 14:
 		return "File direction refused.";

 case 15:
 		return "Cipher suite not supported.";

 case 16:
 		return "Encrypted file not allowed.";

 case 17:
 		return "Unencrypted file not allowed.";

 case 18:
 		return "Compression not allowed.";

 case 19:
 		return "Signed file not allowed.";

 case 20:
 		return "Unsigned file not allowed.";

 case 99:
 		return "Unspecified reason.";
 }
 return "";
	}

 /// <summary>
 /// Same table as D, with codes 21 to 23 added.
 /// </summary>
 public static string V(int code)
  {
 switch (code)
  {
 case 1:
 		return "Invalid filename.";

 case 2:
 		return "Invalid destination.";

 case 3:
 		return "Invalid origin.";

 case 4:
 		return "Storage record format not supported.";

 case 5:
 		return "Maximum record length not supported.";

 case 6:
 		return "File size is too big.";

 case 10:
 		return "Invalid record count.";

 case 11:
 		return "Invalid byte count.";

 case 12:
 		return "Access method failure.";

 case 13:
 		return "Duplicate file.";

 case 14:
 		return "File direction refused.";

 case 15:
 		return "Cipher suite not supported.";

 case 16:
 		return "Encrypted file not allowed.";

 case 17:
 		return "Unencrypted file not allowed.";

 case 18:
 		return "Compression not allowed.";

 case 19:
 		return "Signed file not allowed.";

 case 20:
 		return "Unsigned file not allowed.";

 case 21:
 		return "Invalid file signature.";

 case 22:
 		return "File decryption failure.";

 case 23:
 		return "File decompression failure.";

 case 99:
 		return "Unspecified reason.";
 }
 return "";
	}

 /// <summary>
 /// Uses its own numbering, which differs from D and V: here 11 means an invalid file name and 20
 /// an invalid record count. Unlisted codes return "Unknown reason(N)", so 40 gives "Unknown
 /// reason(40)".
 /// </summary>
 public static string S(int code)
  {
 switch (code)
  {
 case 3:
 		return "User code not known";

 case 4:
 		return "Invalid password";

 case 9:
 		return "Unspecified reason";

 case 11:
 		return "Invalid file name";

 case 12:
 		return "Invalid destination";

 case 13:
 		return "Invalid origin";

 case 14:
 		return "Invalid storage record format.";

 case 15:
 		return "Maximum record length not supported.";

 case 16:
 		return "File size too big.";

 case 20:
 		return "Invalid record count.";

 case 21:
 		return "Invalid byte count.";

 case 22:
 		return "Access method failure.";

 case 23:
 		return "Duplicate file.";

 case 24:
 		return "File direction refused.";

 case 25:
 		return "Cipher suite not supported.";

 case 26:
 		return "Encrypted file not allowed.";

 case 27:
 		return "Unencrypted file not allowed.";

 case 28:
 		return "Compression not allowed.";

 case 29:
 		return "Signed file not allowed.";

 case 30:
 		return "Unsigned file not allowed";

 case 31:
 		return "File signature not valid.";

 case 32:
 		return "File decompression failed.";

 case 33:
 		return "File decryption failed.";

 case 34:
 		return "File processing failed.";

 case 35:
 		return "Not delivered to recipient.";

 case 36:
 		return "Not acknowledged by recipient.";

 case 50:
 		return "Transmission stopped by the operator.";

 case 90:
 		return "File size incompatible with recipient's protocol version.";

 case 99:
 		return "Unspecified reason.";
 }
 return "Unknown reason(" + (code) +")";
	}

 /// <summary>
 /// The comparison is exact and case-sensitive, so any other name, including lower-case input,
 /// gives -1. A null name throws, because Equals is called on it.
 /// </summary>
 public static int j(string name)
  {
 if (name.Equals("ODETTE_CERTIFICATE_REQUEST"))
 return 0;
 else if (name.Equals("ODETTE_CERTIFICATE_REPLACE"))
 return 1;
 else if (name.Equals("ODETTE_CERTIFICATE_DELIVER"))
 return 2;
 else
 return -1;
	}

 /// <summary>
 /// Reverses j for 0 to 2; any other value gives an empty string.
 /// </summary>
 public static string i(int type)
  {
 switch (type)
  {
 case 0:
 		return "ODETTE_CERTIFICATE_REQUEST";

 case 1:
 		return "ODETTE_CERTIFICATE_REPLACE";

 case 2:
 		return "ODETTE_CERTIFICATE_DELIVER";
 }
 return "";
	}

 /// <summary>
 /// The cases are char constants compared with the int, so the argument is a character code: n('D')
 /// and n(68) both give the DATA text. Unmatched values return the number in decimal, so 90 gives
 /// "90".
 /// </summary>
 public static string n(int command)
  {
 string description = "" + (command) +"";
 switch (command)
 {
 case 'I':
  description = "SSRM (Start Session Ready Message)";
 	break;

 case 'X':
  description = "SSID (Start Session)";
 	break;

 case 'H':
  description = "SFID (Start File)";
 	break;

 case '2':
  description = "SFPA (Start File Positive Answer)";
 	break;

 case '3':
  description = "SFNA (Start File Negative Answer)";
 	break;

 case 'D':
  description = "DATA (Data Exchange Buffer)";
 	break;

 case 'C':
  description = "CDT (Set Credit)";
 	break;

 case 'T':
  description = "EFID (End File)";
 	break;

 case '4':
  description = "EFPA (End File Positive Answer)";
 	break;

 case '5':
  description = "EFNA (End File Negative Answer)";
 	break;

 case 'F':
  description = "ESID (End Session)";
 	break;

 case 'R':
  description = "CD (Change Direction)";
 	break;

 case 'E':
  description = "EERP (End to End Response)";
 	break;

 case 'N':
  description = "NERP (Negative End Response)";
 	break;

 case 'P':
  description = "RTR (Ready To Receive)";
 	break;

 case 'J':
  description = "SECD (Security Change Direction)";
 	break;

 case 'A':
  description = "AUCH (Authentication Challenge)";
 	break;

 case 'S':
  description = "AURP (Authentication Response)";
break;
}
return description;
	}

 /// <summary>
 /// All work runs under a lock on lockObject, which must not be null. With a non-empty directory,
 /// ewz.i goes from the Bhq.o result to a target in that directory named by pJ(). With a non-empty
 /// fileName, the target sits in the current file's px() location. When ewz.i returns false, ph is
 /// called on the current file and error 304 is thrown.
 /// </summary>
 public static string E(string directory, string fileName, Object lockObject)
  {
 lock (lockObject)
  {
 Bhq file = Bhq.o("ipw","tmp");
 string path;

 if (directory.Length>0)
  {
 Bhq target = new Bhq(System.IO.Path.Combine(directory, file.pJ()));
 if (!(ewz.i(file,target)))
  {
 file.ph();
 throw new ewr(304,"Failed to create the temporary file \"" + target.pJ() + "\" in the directory \"" + directory + "\".");
 }
 file = target;
 }

 if (fileName.Length>0)
  {
 fileName = new Bhq(fileName).pJ();
 Bhq target = new Bhq(System.IO.Path.Combine(file.px(),fileName));
 // An existing target is only handled when no directory was given, and errors from ph at this
 // point are ignored.
 if ((directory.Length==0) && target.pp())
  {
 try
  {
 target.ph();
 }
 catch (System.Exception)
  {
 }
 }
 if (!(ewz.i(file,target)))
  {
 file.ph();
 throw new ewr(304,"Failed to create the temporary file \"" + target.pJ() + "\" in the directory \"" + directory + "\".");
 }
 file = target;
 }

 // The Bhu.Y() result is appended to the returned path only when fileName is empty.
 path = file.he();
 file.ph();
 return (fileName.Length>0)?path:(path + Bhu.Y());
 }
	}

 /// <summary>
 /// Formats 0 and 1 always give 0, and a true flag also gives 0. Formats 2 and 3 with size 0
 /// default to 4096. For example, P(2,false,0) is 4096, P(3,false,512) is 512 and P(1,false,512) is
 /// 0.
 /// </summary>
 public static int P(int format, bool flag, int size)
  {
 if ((format==0) || (format==1))
 return 0;
 else if (flag)
 return 0;
 else if (((format==2) || (format==3)) && (size==0))
 return 4096;
 else
 return size;
	}

 /// <summary>
 /// Any exception from Bhq or ph is swallowed, so the caller never sees a failure.
 /// </summary>
 public static void M(string path)
  {
 try
  {
 Bhq file = new Bhq(path);
 file.ph();
 }
 catch (System.Exception)
  {
 }
	}
 } // Bti
} // alviVia

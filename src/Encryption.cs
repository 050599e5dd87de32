/*
 * Ids and digests for the online requests: GetGUID makes a new unique id; EncryptString gives the
 * SHA-256 digest (lower-case hex) of the text, which the save server recomputes to check stats.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class Encryption {
	public static string GetGUID(){
		return Guid.NewGuid().ToString("N");
	}
	
	public static string EncryptString(string str){
		return Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(str))).ToLowerInvariant();
	}
}

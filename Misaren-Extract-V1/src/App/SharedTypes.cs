using System;
using System.Collections.Generic;

/// <summary>
/// Three separate tables keyed by string with an int count; all start null, so each must be
/// assigned before any lookup or add.
/// </summary>
internal class KeyCounts {
	internal static Dictionary<string, int> FirstCounts;
	internal static Dictionary<string, int> SecondCounts;
	internal static Dictionary<string, int> ThirdCounts;
}

namespace App {
	/// <summary>
	/// Implementers own a disposable resource, so callers should dispose the reader after
	/// ReadRow.
	/// </summary>
	internal interface IRowReader : IDisposable {
		string[] ReadRow();
	}
	internal static class CryptoConstants {
		/// <summary>
		/// The exponent is AQAB, the common 65537, in .NET XML key form.
		/// </summary>
		internal const string RsaPublicKey = "<RSAKeyValue><Modulus>5DfszkXw0cUfiiD3ooM4dXtra2fsp57OEQ9NVk2f79eI+KjqUaHSEAD+5gXdbLYDEYpqcrWh59nGePRQBDK/s7ft6C7ZO7eM+PKPWV+VTUVYbmZlCEb5F83Ch9yWN0go1RPedh/7i1wOzfyy1cYcvLPdMf2bCO5Mtr3weryfKzNJq0t0gWuGMt9vKsA81/9DP45PL0+K+8YoSyILstXvysGkYDAKCcKZ6qgkKhWmGTpqh6LWfPw7HwIraAlwtB583f1gblAVW+R1+n8YEe++cE+XPy54VAC/h0VJd/zKTYUDrJr2oFTHwJP0RByvxMrZEWftdPlQQdZv3QKlAD/UJh5MKA722iqOn2I93Sx3DLT/QQAZVU1HwAmhGSF9rulXdDu+wf5eDfCh28MttomZH9BjcnYvE18rwoy9EAhHV4b6c6nbOzsT3zKjUAEy1ptd7UT5ezegd8JknIfFiyzfRgeQEcXeEo4wolDWiaVLnrDJXPnN5QpNlrdmOv2nWpRJ</Modulus><Exponent>AQAB</Exponent></RSAKeyValue>";
		/// <summary>
		/// Both digests are lowercase hex, so compare against lowercase output.
		/// </summary>
		internal const string Sha256HashFirst = "950eb37080b48dc09f29058eaf194b23c17dc1a4a542ab17acffb373b3937ddc";
		internal const string Sha256HashSecond = "a7f0a6182e49469eff34b518a82f103fe057a3c1667fd77586e183a7f0f6a108";
	}
	internal interface IRowWriter : IDisposable {
		void WriteRow(string[] fields);
	}
}

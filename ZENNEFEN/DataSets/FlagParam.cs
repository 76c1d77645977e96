using System;

namespace ZENNEFEN.DataSets
{
	/// <summary>
	///		FlagParam is an enum containing flags, which determine the nature (special, function,
	///		constant etc) of calculated result
	/// </summary>
	[Serializable]
	public enum FlagParam : byte {
		Undef,
		Intra,
		Extra,
		ExtraFresh,
		Special,
		Iterate,
	};
		
	/// <summary>
	///		TypeParam is an enum containing parameter types used in acoustic calculations:
	///		node set (groupped nodes), single value, string and boolean. TypeParam can also
	///		be used to return any of the types listed
	/// </summary>
	public enum TypeParam : byte {
		TAny,
		TSingle,
		TString,
		TBool,
		TNodeSet,

	};
	}

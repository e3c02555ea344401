// ReSharper disable UseNameofExpressionForPartOfTheString
// ReSharper disable InconsistentNaming
// ReSharper disable ExceptionNotDocumented
// ReSharper disable ExceptionNotDocumentedOptional

using System.Diagnostics.CodeAnalysis;
using PriveLix.Utils;

namespace PriveLix.Subversion
{
	// ReSharper disable BuiltInTypeReferenceStyle
	
	public enum CrashCode
	{
		Null = 0,
		Abort = 1,
		SvnAssert = 2,
		SvnAssertNoRet = 3,
		SvnErrMalfunction = 4,
		SvnErrMalfunctionNoRet = 5,
	}
}

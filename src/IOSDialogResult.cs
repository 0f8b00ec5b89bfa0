/*
 * Native dialog answers with fixed values, from YES at 0 to DECLINED at 4.
 */
using UnityEngine;


#pragma warning disable 0067
public enum IOSDialogResult {

	YES 	 = 0,
	NO 	 = 1,
	RATED   = 2,
	REMIND  = 3,
	DECLINED = 4
}

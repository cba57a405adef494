/*
 * Lists license editions as an enum with explicit integer codes in separate ranges, so each name
 * keeps a fixed number when cast or stored.
 */
namespace App.Views
{

	internal enum LicenseEdition
	{

		/// <summary>
		/// Zero is the default of any unset LicenseEdition field, so such values read as Undefined.
		/// </summary>
		Undefined = 0,

		Free = 1,

		Pro = 2,

		Basic = 3,

		ProDemo = 4,

		BasicDemo = 5,

		Pro20 = 6,

		ProR = 7,

		/// <summary>
		/// A cast from an unlisted integer, such as 8, still yields an unnamed value.
		/// </summary>
		Expired = 100,

		WrongOEM = 101,

		RelayServer = 501,

		DomainMultiAccessSingleEntity = 1001,

		DomainSingleAccessSingleEntity = 1002,

		DomainMultiAccessMultiEntity = 1003,

		DomainBasicConcurrentRuntimeAccess2 = 1004,

		VPNMobile = 1005,

		Geolocation = 1006,

		DomainBasicConcurrentRuntimeAccess5 = 1007,

		DomainBasicConcurrentRuntimeAccess15 = 1008,

		ARMobile2 = 1009,

		ARMobile5 = 1010,

		ARMobile10 = 1011,

		UBIQUITYXLite = 1012,

		UBIQUITYXConnectivityServiceS = 1013,
  
		UBIQUITYXConnectivityServiceM = 1014,
  
		UBIQUITYXConnectivityServiceL = 1015,
  
		UBIQUITYXConnectivityServiceUNL = 1016,
  
		UBIQUITYXDemo = 1017,

		GenericDomainLicense = 1100,
  
		UniQloudRuntime = 1500,
  
		UniQloudRuntimeDemo = 1501,
  
		UniQloudDomain = 1601,
  
		UniQloudStorage50 = 1602,
  
		UniQloudStorage100 = 1603,
  
		UniQloudStorage200 = 1604,
  
		UniQloudStorage500 = 1605
	}

}

/*
 * Three regions; with no assigned values, EU is 0, Canada 1, US 2.
 */
namespace MacUploader {
	public enum eRegions
	{
		EU,
		Canada,
		US
	}
}

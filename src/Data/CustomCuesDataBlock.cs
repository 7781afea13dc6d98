/*
 * Declares the CustomCuesDataBlock data block; its static Setup has an empty body.
 */
namespace DynamicMusic.Data
{
	public class CustomCuesDataBlock : BaseDataBlock<CustomCuesDataBlock>
	{
		public static void Setup()
		{
		}
	}
}

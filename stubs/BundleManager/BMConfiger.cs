// Stand-in for the BundleManager asset's BMConfiger: the download settings read from the bundle config file (BundleLoader).
public class BMConfiger
{
	public int downloadThreadsCount = 1;
}

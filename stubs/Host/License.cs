// Stand-in for the host's licence check. It always reports a trial licence: nothing can set it
// otherwise, so the data providers stay unsupported (the licence check stays in force).
namespace CMSImportCore
{
    public sealed class ProductLicense
    {
        private static readonly ProductLicense instance = new ProductLicense();

        private ProductLicense()
        {
        }

        public static ProductLicense Instance
        {
            get { return instance; }
        }

        public bool IsTrial()
        {
            return true;
        }
    }
}

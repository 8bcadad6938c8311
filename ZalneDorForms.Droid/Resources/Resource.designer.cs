// The ids that Android's resource compiler gives the resources the code names.
namespace ZalneDorForms.Droid
{
    public partial class Resource
    {
        public partial class Layout
        {
            public const int Tabbar = 0x7f030000;
            public const int Toolbar = 0x7f030001;
        }
    }
}

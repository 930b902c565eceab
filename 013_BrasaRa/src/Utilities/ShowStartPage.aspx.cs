using System.Web.Caching;
using BrasaRa.Utilities;
using System.Web;
using BrasaRa.WebComponents;

namespace BrasaRa.Utilities
{
    public partial class ShowStartPage : SS_BasePage
    {
    }
}

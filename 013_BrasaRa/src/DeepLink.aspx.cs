/*
 * Page with an empty load handler, adding nothing to SS_BasePage.
 */
using BrasaRa.WebComponents;
using System;

namespace BrasaRa
{
    public partial class DeepLink : SS_BasePage
    {
        protected void Page_Load(object sender, EventArgs e)
        {

        }
    }
}

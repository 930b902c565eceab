/*
 * Builds a year-end report page. On the first request it fills the provider text boxes from system
 * configuration, falling back to the New York certificate's settings. It also lists the last six
 * years with the current year selected. On every request, postbacks included, it turns the
 * selected year into a UTC range in Eastern time and writes the counts from YearEndReportNewYork
 * into two groups of labels. The save button stores the text boxes back to system configuration;
 * the counts themselves are never stored.
 */
using System;
using System.Linq;
using BrasaRa.DataObjects;
using BrasaRa.DataObjects.Entities;
using BrasaRa.WebComponents;
using TimeZone = BrasaRa.DataObjects.Entities.TimeZone;

namespace BrasaRa.US.USD.Reports
{
  public partial class CleNyTearEndReport : SS_BasePage
  {
    /// <summary>
    /// Year and NextYear are set on every request, but the Provider fields only on the first one,
    /// so they stay null on postbacks.
    /// </summary>
    protected string Year;
    protected string NextYear;
    protected string ProviderName;
    protected string ProviderAddress;
    protected string ProviderContact;
    protected string ProviderTelephone;
    protected string ProviderEmail;
    protected string OtherFormatDescription;

    protected void Page_Load(object sender, EventArgs e)
    {
      var db = Database.DataContext();

      // Uses the first time zone whose standard abbreviation is EST; First throws if there is
      // none.
      var eastern = SSTimeZone.Get(db.TimeZones.First(z => z.StandardAbbreviation == "EST").ID);
      var currentYear = TimeZoneUtils.ToUniversalTime(eastern, DateTime.UtcNow).Year;

      if (!Page.IsPostBack)
      {
        ProviderName = db.SystemConfigurations.FirstOrDefault(c => c.Name == "CleNyProviderName")?.Value;
        ProviderAddress = db.SystemConfigurations.FirstOrDefault(c => c.Name == "CleNyProviderAddress")?.Value;
        ProviderContact = db.SystemConfigurations.FirstOrDefault(c => c.Name == "CleNyProviderContact")?.Value;
        ProviderTelephone = db.SystemConfigurations.FirstOrDefault(c => c.Name == "CleNyProviderTelephone")?.Value;
        ProviderEmail = db.SystemConfigurations.FirstOrDefault(c => c.Name == "CleNyProviderEmail")?.Value;
        OtherFormatDescription = db.SystemConfigurations.FirstOrDefault(c => c.Name == "CleNyOtherProviderFormat")?.Value;

        // Settings are matched by comparing the certificate GUID as a string with
        // AppGuids.NewYork.Certificate.
        var certificateSettings = db.CertificateSettings.Where(c => c.Certificate.GUID.ToString() == AppGuids.NewYork.Certificate).ToList();
        if (certificateSettings.Any())
        {
          // Configuration values win. A certificate setting fills a field only when the
          // configuration value is null or empty, and a missing label yields an empty string.
          // OtherFormatDescription has no fallback.
          ProviderName = string.IsNullOrEmpty(ProviderName) ? certificateSettings.FirstOrDefault(c => c.Label == "CLE Provider Organization")?.Value ?? "" : ProviderName;
          ProviderAddress = string.IsNullOrEmpty(ProviderAddress) ? certificateSettings.FirstOrDefault(c => c.Label == "CLE Provider Address")?.Value ?? "" : ProviderAddress;
          ProviderContact = string.IsNullOrEmpty(ProviderContact) ? certificateSettings.FirstOrDefault(c => c.Label == "CLE Provider Agent Name")?.Value ?? "" : ProviderContact;
          ProviderTelephone = string.IsNullOrEmpty(ProviderTelephone) ? certificateSettings.FirstOrDefault(c => c.Label == "CLE Provider Telephone")?.Value ?? "" : ProviderTelephone;
          ProviderEmail = string.IsNullOrEmpty(ProviderEmail) ? certificateSettings.FirstOrDefault(c => c.Label == "CLE Provider Email")?.Value ?? "" : ProviderEmail;
        }

        txtName.Text = ProviderName;
        txtAddress.Text = ProviderAddress;
        txtContact.Text = ProviderContact;
        txtPhone.Text = ProviderTelephone;
        txtEmail.Text = ProviderEmail;

        txtOtherFormat.Text = OtherFormatDescription;

        // Runs from currentYear - 5 through currentYear inclusive: six entries, oldest first.
        for (var i = currentYear - 5; i <= currentYear; i++)
        {
          ddlYear.Items.Add(new System.Web.UI.WebControls.ListItem(i.ToString()));
        }
        ddlYear.SelectedValue = currentYear.ToString();
      }

      // This is read after the postback restores ddlYear's selection, so choosing another year
      // recomputes the report.
      Year = ddlYear.SelectedValue;
      NextYear = (Year.ToInt() + 1).ToString();

      var startUtc = TimeZoneUtils.ToUniversalTime(eastern, new DateTime(ddlYear.SelectedValue.ToInt(), 1, 1));
      // The end is 10 ms before the next year's midnight, so the range covers the whole selected
      // year without reaching into the next one.
      var endUtc = TimeZoneUtils.ToUniversalTime(eastern, new DateTime(ddlYear.SelectedValue.ToInt() + 1, 1, 1).AddMilliseconds(-10));

      // Both label groups read this one result. The second group repeats the ethics, diversity and
      // financial aid counts and adds the two cyber counts.
      var reportFields = YearEndReportNewYork.GetReportFieldValues(startUtc, endUtc);

      Label1.Text = reportFields.ProgramsWithFormatOneInNewYork.ToString();
      Label2.Text = reportFields.ProgramsWithFormatOneOutsideNewYork.ToString();
      Label3.Text = reportFields.ProgramsWithFormat2.ToString();
      Label4.Text = reportFields.ProgramsWithFormat3.ToString();
      Label5.Text = reportFields.ProgramsWithFormat4.ToString();
      Label6.Text = reportFields.ProgramsWithFormat5.ToString();
      Label7.Text = reportFields.ProgramsWithFormat6.ToString();
      Label8a.Text = reportFields.ProgramsWithEthicsCredits.ToString();
      Label8b.Text = reportFields.ProgramsWithDiversityCredits.ToString();
      Label9a.Text = reportFields.NumberOfFinancialAidRequests.ToString();
      Label9b.Text = reportFields.NumberOfFinancialAidGranted.ToString();

      // 2023
      Label8a2023.Text = reportFields.ProgramsWithEthicsCredits.ToString();
      Label8b2023.Text = reportFields.ProgramsWithDiversityCredits.ToString();
      Label8c2023.Text = reportFields.ProgramsWithCyberEthicsCredits.ToString();
      Label8d2023.Text = reportFields.ProgramsWithCyberGeneralCredits.ToString();
      Label9a2023.Text = reportFields.NumberOfFinancialAidRequests.ToString();
      Label9b2023.Text = reportFields.NumberOfFinancialAidGranted.ToString();
    }

    /// <summary>
    /// Writes the six text boxes under the same names Page_Load reads, so on later loads they take
    /// precedence over certificate settings. The third argument is always empty.
    /// </summary>
    protected void btnSave_Click(object sender, EventArgs e)
    {
      var db = Database.DataContext();
      db.SystemConfiguration_Update("CleNyProviderName", txtName.Text, "");
      db.SystemConfiguration_Update("CleNyProviderAddress", txtAddress.Text, "");
      db.SystemConfiguration_Update("CleNyProviderContact", txtContact.Text, "");
      db.SystemConfiguration_Update("CleNyProviderTelephone", txtPhone.Text, "");
      db.SystemConfiguration_Update("CleNyProviderEmail", txtEmail.Text, "");
      db.SystemConfiguration_Update("CleNyOtherProviderFormat", txtOtherFormat.Text, "");
    }
  }
}

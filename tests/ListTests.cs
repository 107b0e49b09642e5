/*
 * Drives the payment-line list page through Site: opening it per menu, searching, paging,
 * clearing, exporting CSV and handing a row's keys to the editor. xUnit builds a new instance for
 * every test, so each test gets a fresh Site that reloads the sample data, and the counts below
 * assume that data.
 */
using System.Linq;
using Xunit;

/// <summary>Default.aspx: the list of payment lines to audit.</summary>
public class ListTests
{
    readonly Site site = new Site();

    [Fact]
    public void Open_reads_the_menu_option_and_shows_the_first_page_with_a_pager()
    {
        site.Get("Default.aspx?MenuID=EA02");
        Assert.Equal("B", site.Value("HidacmKidNumOption"));
        Assert.Equal(5, site.Rows.Length);
        // Nine matching lines at five per page, so the first page, index 0, shows five rows.
        Assert.Equal(new[] { "5", "0", "9" }, new[] { site.Value("hdfPageSize"), site.Value("hdfPageIndex"), site.Value("hdfItemsCount") });
        Assert.Contains("id=\"divPagination\"", site.Html);
        // Menu EA01 yields option A where EA02 gave B, so the option follows the MenuID.
        Assert.Equal("A", site.Get("Default.aspx?MenuID=EA01").Value("HidacmKidNumOption"));
    }

    [Fact]
    public void Search_by_word_number_and_by_memo_and_one_that_finds_nothing()
    {
        site.Get("Default.aspx?MenuID=EA01");
        Assert.Equal(3, site.Post("btnSearch", "txtacmWordNum=115-0002").Rows.Length);
        Assert.Equal("3", site.Value("hdfItemsCount"));
        // The word-number box is posted empty because Post resends the previous search text, which
        // would otherwise still narrow the results.
        Assert.Equal(4, site.Post("btnSearch", "txtacmWordNum=", "txtacmMemo=委辦").Rows.Length);
        Assert.Empty(site.Post("btnSearch", "txtacmMemo=沒有這筆").Rows);
        Assert.Contains("查無資料", site.Html);
    }

    [Fact]
    public void The_pager_goes_to_the_second_page_and_redraws()
    {
        // Page index 1 of nine items at five per page leaves 9 - 5 = 4 rows.
        site.Get("Default.aspx?MenuID=EA01").Post("btnPage", "hdfPageIndex=1", "hdfSelectedIndex=2");
        Assert.Equal(4, site.Rows.Length);
        Assert.Equal("1", site.Value("hdfPageIndex"));
        Assert.Contains("upCallBack();", site.Html);
    }

    [Fact]
    public void Clear_empties_the_search_conditions()
    {
        site.Get("Default.aspx?MenuID=EA01").Post("btnSearchClear", "txtacmWordNum=115-0002", "txtacmMemo=委辦");
        Assert.Null(site.Value("txtacmWordNum"));
        Assert.Null(site.Value("txtacmMemo"));
    }

    [Fact]
    public void Export_downloads_every_page_of_the_current_search_as_csv()
    {
        site.Get("Default.aspx?MenuID=EA01").Post("btnExport");
        Assert.Equal("text/csv", site.Response.Content.Headers.ContentType.MediaType);
        string[] lines = site.Html.Trim().Split('\n');
        // Ten lines are one header plus all nine lines, more than the five a single page shows.
        Assert.Equal(10, lines.Length);
        Assert.Contains("acmWordNum", lines[0]);
        site.Get("Default.aspx?MenuID=EA01").Post("btnExport", "txtacmMemo=維護");
        // The header plus the two lines whose memo matches.
        Assert.Equal(3, site.Html.Trim().Split('\n').Length);
    }

    [Fact]
    public void A_row_opens_in_the_editor_with_its_keys_and_the_menu_option()
    {
        site.Get("Default.aspx?MenuID=EA02");
        Assert.Contains("openDlg('AddNew', this)", site.Html);
        Assert.Contains("'Modify.aspx?FormStatus=' + status + '&Keys='", site.Html);
        // The last row of page two is its Keys JSON, which is passed unchanged to the editor
        // below.
        string audit = site.Post("btnPage", "hdfPageIndex=1").Rows.Last();
        Assert.Contains("openDlg('Edit', this)", site.Html);
        site.Get("Modify.aspx?FormStatus=Edit&acmKidNumOption=B&Keys=" + System.Uri.EscapeDataString(audit));
        Assert.Equal(new[] { "115:4:1:0:0:0:0:0:115:2:1|700|100" }, site.Rows);
        Assert.Equal("B", site.Value("HidacmKidNumOption"));
    }
}

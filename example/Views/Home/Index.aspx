<%@ Page Language="C#" Inherits="System.Web.Mvc.ViewPage" %>
<%@ Import Namespace="Example" %>
<asp:Content ContentPlaceHolderID="Main" runat="server">
    <h1><%: ViewData["Greeting"] %></h1>
    <p><%= Html.AjaxLink("Find five", "result", new { controller = "Home", action = "Find", id = 5 }, null) %></p>
    <p><%= Html.LinkTo(new { action = "Find", id = 6 }, "Find six").InjectInto("result") %></p>
    <div id="result"></div>
    <p>Stylesheet: <%= Url.Asset("css/site.css") %></p>
    <script type="text/javascript">var findUrl = <%= Html.GenerateClientAjaxUrlFunctionFor<HomeController>("Find") %>;</script>
</asp:Content>

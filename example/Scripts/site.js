var siteRoot = "~/";

namespace AndroidApp1.Resources.layout
{
    /// <summary>
    /// Types of listings_tab's adp and spinner properties, which nothing sets.
    /// </summary>
    public class MyMenuAdapter
    {
    }

    public class MySpinner
    {
    }
}

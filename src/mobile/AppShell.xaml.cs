/*
 * Root navigation shell whose layout comes from its paired XAML.
 */
namespace com.albedex.velmevex.mobile;

public partial class AppShell : Shell
{
    public AppShell()
    {
        // Must run first so XAML-defined elements exist.
        InitializeComponent();
    }
}

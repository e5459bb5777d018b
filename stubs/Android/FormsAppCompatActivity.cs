// Stands in for Xamarin.Forms' Android platform: FormsAppCompatActivity.LoadApplication and the renderers'
// page-lifecycle work. Nothing is drawn; each page shown and each message banner shown is printed as one line.
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using AndroidHost;

namespace Xamarin.Forms.Platform.Android;

public class FormsAppCompatActivity : global::Android.App.Activity
{
    // Makes application the current one and shows its MainPage, following its page changes.
    protected void LoadApplication(Application application)
    {
        Application.Current = application;
        PageTracker.SubTrack(application);
    }
}

// The renderers' lifecycle work: Appearing/Disappearing as the MainPage, a container's current
// page (NavigationPage, TabbedPage) or a MasterDetailPage's Detail change; prints pages and banners.
static class PageTracker
{
    static readonly string[] arrChildNames = { "Master", "Flyout", "Detail", "CurrentPage" };
    static readonly ConditionalWeakTable<Element, object> cwtHooked = new ConditionalWeakTable<Element, object>();
    static readonly ConditionalWeakTable<Element, StrongBox<string>> cwtBannerText = new ConditionalWeakTable<Element, StrongBox<string>>();
    static readonly HashSet<VisualElement> hsBannerPending = new HashSet<VisualElement>();

    internal static void SubTrack(Application app)
    {
        app.PageAppearing += (s, pg) => { if (!(pg is NavigationPage)) HostLog.Write("[page] " + pg.GetType().Name + " \"" + pg.Title + "\""); };
        app.PropertyChanging += (s, e) => { if (e.PropertyName == "MainPage") SubDisappear(app.MainPage); };
        app.PropertyChanged += (s, e) => { if (e.PropertyName == "MainPage") { SubHookTree(app.MainPage); SubAppear(app.MainPage); } };
        app.DescendantAdded += (s, e) => SubHookTree(e.Element);
        SubHookTree(app.MainPage);
        SubAppear(app.MainPage);
    }

    static Page FntChild(Page pg, string name) => pg.GetType().GetProperty(name)?.GetValue(pg) as Page;

    static IEnumerable<Page> FntChildren(Page pg) => arrChildNames.Select(n => FntChild(pg, n)).Where(p => p != null).Distinct();

    static IEnumerable<Element> FntWalk(Element el) =>
        new[] { el }.Concat(((IElementController)el).LogicalChildren.SelectMany(FntWalk));

    // On screen: the MainPage, or a shown container's current/Detail/Master page.
    static bool FntShown(Page pg)
    {
        if (pg.Parent is Application app) return app.MainPage == pg;
        return pg.Parent is Page pgParent && FntChildren(pgParent).Contains(pg) && FntShown(pgParent);
    }

    static void SubAppear(Page pg)
    {
        if (pg == null) return;
        ((IPageController)pg).SendAppearing();
        foreach (var pgChild in FntChildren(pg)) SubAppear(pgChild);
    }

    static void SubDisappear(Page pg)
    {
        if (pg == null) return;
        foreach (var pgChild in FntChildren(pg)) SubDisappear(pgChild);
        ((IPageController)pg).SendDisappearing();
    }

    static void SubHookTree(Element el)
    {
        if (el == null) return;
        foreach (var elOne in FntWalk(el)) SubHook(elOne);
    }

    static void SubHook(Element el)
    {
        if (cwtHooked.TryGetValue(el, out _)) return;
        cwtHooked.Add(el, null);
        if (el is Page pg)
        {
            pg.PropertyChanging += (s, e) => { if (arrChildNames.Contains(e.PropertyName) && FntShown(pg)) SubDisappear(FntChild(pg, e.PropertyName)); };
            pg.PropertyChanged += (s, e) => { if (arrChildNames.Contains(e.PropertyName) && FntShown(pg)) SubAppear(FntChild(pg, e.PropertyName)); };
        }
        else if (el is ScrollView sv)
        {
            // The renderer scrolls, then reports the scroll finished (ScrollToAsync waits for that).
            sv.ScrollToRequested += (s, e) => MainLoop.Post(() =>
            {
                if (e.Mode == ScrollToMode.Position) ((IScrollViewController)sv).SetScrolledPosition(e.ScrollX, e.ScrollY);
                ((IScrollViewController)sv).SendScrollFinished();
            });
        }
        else if (el is VisualElement ve && el.GetType().GetInterfaces().Any(i => i.Name == "InterMessageControl"))
        {
            PropertyChangedEventHandler hdl = (s, e) => SubBannerChanged(ve);
            ve.PropertyChanged += hdl;
            foreach (var lbl in FntWalk(ve).OfType<Label>()) lbl.PropertyChanged += hdl;
        }
    }

    // Checks the banner once the current work is done, so subject and message print together.
    static void SubBannerChanged(VisualElement ve)
    {
        lock (hsBannerPending) if (!hsBannerPending.Add(ve)) return;
        MainLoop.Post(() =>
        {
            lock (hsBannerPending) hsBannerPending.Remove(ve);
            var sbLast = cwtBannerText.GetOrCreateValue(ve);
            if (!ve.IsVisible) { sbLast.Value = null; return; }
            string strText = string.Join(" | ", FntWalk(ve).OfType<Label>().Select(l => l.Text).Where(t => !string.IsNullOrEmpty(t)));
            if (strText == sbLast.Value) return;
            sbLast.Value = strText;
            HostLog.Write("[banner] " + strText);
        });
    }
}

/*
 * Pages through a sequence of localized how-to-play texts using two page groups that take turns.
 * The constructor looks up the page1 and page2 groups with their prev, next and text widgets,
 * wires the buttons to the page handlers, and collects every existing text id from textIdBaseName0
 * to textIdBaseName49. _pageIndex selects both the text and the group, taken as index modulo 2, so
 * consecutive texts alternate between the two pages. Activate must run before any button press so
 * that the index and the first page start at 0.
 */
using System.Collections.Generic;
using Protein;

namespace Game
{
    public class GUIScreenHowToPlay
    {
        private GUIManager _manager;
        private int _pageIndex;

        private Page[] _pageChain = new Page[2];
        private List<HashString> _textIds = new List<HashString>();

        public GUIScreenHowToPlay(GUIManager manager, string pageBaseName, string textIdBaseName)
        {
            _manager = manager;

            // Search for pages
            _pageChain[0] = new Page(manager, string.Format("{0}.page1", pageBaseName));
            if (_pageChain[0].Prev != null)
                manager.ConnectPush(_pageChain[0].Prev.UID, OnPrevPage);
            if (_pageChain[0].Next != null)
                manager.ConnectPush(_pageChain[0].Next.UID, OnNextPage);

            _pageChain[1] = new Page(manager, string.Format("{0}.page2", pageBaseName));
            if (_pageChain[1].Prev != null)
                manager.ConnectPush(_pageChain[1].Prev.UID, OnPrevPage);
            if (_pageChain[1].Next != null)
                manager.ConnectPush(_pageChain[1].Next.UID, OnNextPage);

            // Search for texts
            for (int i = 0; i < 50; i++)
            {
                var s = (HashString) string.Format("{0}{1}", textIdBaseName, i);

                if (LOC.Instance.Exists(s))
                {
                    _textIds.Add(s);
                }
            }
        }

        public void Activate()
        {
            _pageIndex = 0;
            UpdatePage();
        }

        private void UpdatePage()
        {
            // For example, index 3 uses page2's group and shows _textIds[3]. Prev is disabled on
            // the first text and Next on the last.
            var p = _pageChain[_pageIndex%2];
            if (p.Prev != null)
                p.Prev.Enabled = _pageIndex > 0;
            if (p.Next != null)
                p.Next.Enabled = (_pageIndex+1) < _textIds.Count;

            if (p.Text != null)
                p.Text.ComposedText = LOC.Instance[_textIds[_pageIndex]];
        }

        private void OnNextPage(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            if ((_pageIndex+1)< _textIds.Count)
            {
                _pageIndex++;
                UpdatePage();
            }
            else
            {
                // At the last text the index stays put, and the click's target group is cleared to
                // HashString.Empty so the press leads nowhere.
                args.TargetGroup = HashString.Empty;
            }
        }

        private void OnPrevPage(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            if (_pageIndex > 0)
            {
                _pageIndex--;
                UpdatePage();
            }
            else
            {
                // Same handling at the first text for the previous button.
                args.TargetGroup = HashString.Empty;
            }
        }

        /// <summary>
        /// Holds one page group and its prev, next and text widgets, looked up by the names
        /// "&lt;group&gt;.prev", "&lt;group&gt;.next" and "&lt;group&gt;.text"; any of them can be
        /// null.
        /// </summary>
        class Page
        {
            public GUIGroup Group;

            public GUIWidget Prev;
            public GUIWidget Next;
            public GUITextWidget Text;

            public Page(GUIManager manager, string groupName)
            {
                Group = manager.GetGroup(groupName);
                Prev = manager.GetWidget(string.Format("{0}.prev", groupName));
                Next = manager.GetWidget(string.Format("{0}.next", groupName));
                Text = manager.GetWidget(string.Format("{0}.text", groupName)) as GUITextWidget;
            }
        }
    }


}

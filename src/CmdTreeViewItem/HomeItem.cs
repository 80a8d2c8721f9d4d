/*
 * Root row of the command tree. It adds nothing to BaseItem and uses its Init, forwarding and
 * expand behavior as they are.
 */
using SyriLia.Common;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SolraDor.CmdTreeViewItem
{
    public class HomeItem : BaseItem
    {
    }
}

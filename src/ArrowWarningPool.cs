/*
 * Pool type for WarningArrow objects, with no behaviour of its own.
 */
using UnityEngine;
using UnityEngine.UI;
using PelranoScripts.UI;


public class ArrowWarningPool : GenericObjectPool<WarningArrow>
{
}

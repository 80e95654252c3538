/*
 * Names the two top banner kinds: Subscription and Premium.
 */
using UnityEngine.UI;
using UnityEngine;
using UnityEngine.Events;

public enum TopBannerTypes { Subscription, Premium }

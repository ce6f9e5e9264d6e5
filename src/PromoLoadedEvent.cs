/*
 * Declares an empty event class, PromoLoadedEvent, carrying no data.
 */
using UnityEngine;
using UnityEngine.UI;
using uFrame.Json;
using uFrame.Kernel;
using UniRx;

public class PromoLoadedEvent
{
}

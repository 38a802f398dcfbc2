/*
 * Concrete native ad component that adds nothing to its empty abstract base.
 */
using UnityEngine;

#pragma warning disable 1591

public class FacebookNativeAd : AbstractNativeAd
{

}

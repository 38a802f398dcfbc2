/*
 * Empty abstract MonoBehaviour base for native ad components; it declares no members.
 */
using UnityEngine;
using UnityEngine.UI;

public abstract class AbstractNativeAd : MonoBehaviour
{
    
}

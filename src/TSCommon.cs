/*
 * Base for the stock touch scripts that forces a TSElement onto the same GameObject.
 */
using UnityEngine;
using UnityEngine.EventSystems;


[RequireComponent(typeof(TSElement))]
public class TSCommon : TSBase
{
} 

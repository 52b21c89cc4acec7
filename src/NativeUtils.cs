using UnityEngine;
using System;

public static class NativeUtils
{
    public static bool SavePngToAlbum(byte[] pngData)
    {
        bool returnValue = false;

#       if UNITY_ANDROID && !UNITY_EDITOR

        IntPtr jArray = AndroidJNIHelper.ConvertToJNIArray(pngData);
        jvalue[] args = new jvalue[1];
        args[0].l = jArray;
        using (AndroidJavaClass cls = new AndroidJavaClass("com.draletra.blocks.nativebridge.NativeBridge"))
        {
            IntPtr cls_NativeBridge = cls.GetRawClass();
            IntPtr mid = AndroidJNIHelper.GetMethodID(cls_NativeBridge, "SavePngToAlbum", "([B)Z", true);
            returnValue = AndroidJNI.CallStaticBooleanMethod(cls_NativeBridge, mid, args);
        }
        AndroidJNI.DeleteLocalRef(jArray);

#       endif
        return returnValue;
    }
}

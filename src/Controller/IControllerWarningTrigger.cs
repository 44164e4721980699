/*
 * Declares the callback signature used when a warning is performed for a consumer.
 */
using Zenteto.CommonModelLibrary.Base;
using Zenteto.CommonModelLibrary.Model;
using System;

namespace Zenteto.CommonModelLibrary.Controller
{
    public delegate void OnWarningPerformCallback(IWarningConsumer consumer, Object sender, EnumWarningStyle warning_style, Object value);
}

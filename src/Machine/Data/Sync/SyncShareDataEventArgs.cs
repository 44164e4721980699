/*
 * Carries one change to shared product data. The base class holds the action, a timeout that
 * defaults to -1 and a sent count, and each subclass fixes the action in its constructors and adds
 * the payload. Single and multi variants share one action value, Add, Update or Remove. A receiver
 * therefore has to check the concrete type to tell apart a single product, a product list, a
 * result update and a VSN list. Each subclass's ToString builds a one-line log text from its
 * payload.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Zenteto.CommonModelLibrary.Machine.Data.Sync
{
    [Serializable]
    public class SyncShareDataEventArgs
    {
        public virtual EnumSyncShareDataAction Action { get; set; }
        public virtual long Timeout { get; set; } = -1;
        public virtual long SentCount { get; set; }

        /// <summary>
        /// Leaves Action at the enum's default value, since nothing else sets it.
        /// </summary>
        public SyncShareDataEventArgs()
        {

        }

        public SyncShareDataEventArgs(EnumSyncShareDataAction act)
        {
            this.Action = act;
        }
    }


    public class SyncShareDataAddEventArgs : SyncShareDataEventArgs
    {
        public virtual ProductCameraProcessTraceInfo Value { get; set; }

        /// <summary>
        /// Value stays null here, and ToString reads its VSN, Slot and PSN, so Value must be set
        /// before the object is logged.
        /// </summary>
        public SyncShareDataAddEventArgs()
            : base(EnumSyncShareDataAction.Add)
        {

        }

        public SyncShareDataAddEventArgs(ProductCameraProcessTraceInfo value)
            : base(EnumSyncShareDataAction.Add)
        {

            this.Value = value;
        }

        public override string ToString()
        {
            return string.Format("{0} product:{1},{2},{3}", this.Action, Value.VSN, this.Value.Slot, this.Value.PSN);
        }
    }

    public class SyncShareDataAddMultiEventArgs : SyncShareDataEventArgs
    {
        /// <summary>
        /// Starts as an empty list, so the constructor's AddRange and later additions need no null
        /// check.
        /// </summary>
        public virtual List<ProductCameraProcessTraceInfo> Value { get; set; } = new List<ProductCameraProcessTraceInfo>();

        public SyncShareDataAddMultiEventArgs()
            : base(EnumSyncShareDataAction.Add)
        {

        }

        /// <summary>
        /// Called with no arguments, the list stays empty; passing a null array makes AddRange
        /// throw ArgumentNullException.
        /// </summary>
        public SyncShareDataAddMultiEventArgs(params ProductCameraProcessTraceInfo[] value)
            : base(EnumSyncShareDataAction.Add)
        {

            this.Value.AddRange(value);
        }

        public override string ToString()
        {
            return string.Format("add multi products:{0}", this.Value.Count);
        }
    }


    public class SyncShareDataUpdateEventArgs : SyncShareDataEventArgs
    {
        public virtual ProductCameraProcessTraceInfo Value { get; set; }

        public SyncShareDataUpdateEventArgs()
            : base(EnumSyncShareDataAction.Update)
        {

        }

        public SyncShareDataUpdateEventArgs(ProductCameraProcessTraceInfo value)
            : base(EnumSyncShareDataAction.Update)
        {

            this.Value = value;
        }

        public override string ToString()
        {
            return string.Format("update product:{0},{1},{2}", this.Value.VSN, this.Value.Slot, this.Value.PSN);
        }
    }


    public class SyncShareDataUpdateResultEventArgs : SyncShareDataEventArgs
    {
        public virtual long VSN { get; set; }
        public virtual int CameraID { get; set; }
        public virtual Model.Vision.VisionAlgorithmOperateResult Value { get; set; }

        /// <summary>
        /// Uses the Update action like SyncShareDataUpdateEventArgs, but carries only a camera
        /// result keyed by VSN and camera ID instead of a whole product.
        /// </summary>
        public SyncShareDataUpdateResultEventArgs()
            : base(EnumSyncShareDataAction.Update)
        {

        }

        public SyncShareDataUpdateResultEventArgs(long vsn, int camera_id, Model.Vision.VisionAlgorithmOperateResult value)
            : base(EnumSyncShareDataAction.Update)
        {
            this.VSN = vsn;
            this.CameraID = camera_id;
            this.Value = value;
        }

        public override string ToString()
        {
            // Value must be non-null here, because its ToString is called directly.
            return string.Format("update product:{0}, cameraid:{1} result:{2}", this.VSN, this.CameraID, this.Value.ToString());
        }
    }


    public class SyncShareDataRemoveEventArgs : SyncShareDataEventArgs
    {
        public virtual long VSN { get; set; }

        public SyncShareDataRemoveEventArgs()
            : base(EnumSyncShareDataAction.Remove)
        {

        }

        public SyncShareDataRemoveEventArgs(long value)
            : base(EnumSyncShareDataAction.Remove)
        {

            this.VSN = value;
        }

        public override string ToString()
        {
            return string.Format("remove product:{0}", this.VSN);
        }

    }

    public class SyncShareDataRemoveMultiEventArgs : SyncShareDataEventArgs
    {
        public virtual List<long> Value { get; set; } = new List<long>();

        public SyncShareDataRemoveMultiEventArgs()
            : base(EnumSyncShareDataAction.Remove)
        {

        }

        public SyncShareDataRemoveMultiEventArgs(params long[] value)
            : base(EnumSyncShareDataAction.Remove)
        {

            this.Value.AddRange(value);
        }

        public override string ToString()
        {
            // Lists every VSN, e.g. 3, 7 and 9 give "remove multi products:3,7,9", so the text
            // grows with the list.
            return string.Format("remove multi products:{0}", string.Join(",", this.Value));
        }
    }

}

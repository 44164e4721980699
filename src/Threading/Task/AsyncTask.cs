using System;
using System.ComponentModel;
using System.Diagnostics;

namespace Zenteto.CommonModelLibrary.Threading.Task
{
	public abstract class AbstractAsyncTask<TParam, TProgress, TResult> : ThreadTask
	{
	    private readonly ISynchronizeInvoke mFormControl;

		protected abstract TResult doInBackground(TParam value);

        public AbstractAsyncTask(ISynchronizeInvoke control, string name, TParam param)
            : base(name, param)
        {
            mFormControl = control;
        }

        public ISynchronizeInvoke GetMainThreadHandler()
		{
			return this.mFormControl;
		}

		public bool InvokeRequired()
		{
			return this.mFormControl != null && this.mFormControl.InvokeRequired;
		}

		protected virtual void onPreExecute()
		{
		}

		protected virtual void onPostExecute(TResult result)
		{
		}

		protected virtual void onProgressUpdate(TProgress value)
		{
		}

        public void PublishProgress(TProgress value)
        {
            this.BeginInvoke(delegate(object a, EventArgs b)
                {
                    onProgressUpdate(value);
                }, null);
        }

        public void BeginInvoke(EventHandler handler, EventArgs e)
        {
            if (handler == null)
            {
                throw new ArgumentNullException("handler can't be null...");
            }
            if (this.mFormControl != null && this.mFormControl.InvokeRequired)
            {
                this.mFormControl.BeginInvoke(handler, new object[] { this, e });
                return;
            }
            handler(this, e);
        }

		protected sealed override void doProc(object param)
		{
			TResult ret = default(TResult);
			try
			{
				if (this.mFormControl != null && this.mFormControl.InvokeRequired)
				{
					this.mFormControl.Invoke(new EventHandler(delegate(object a, EventArgs b)
                        {
                            onPreExecute();
                        }),null);
				}
				else
				{
					this.onPreExecute();
				}
                ret = this.doInBackground((TParam)param);
			}
			catch (Exception ex)
			{
				Trace.WriteLine("AsyncTask::doProc(), exception:" + ex.ToString());
			}
			finally
			{
				if (this.mFormControl != null && this.mFormControl.InvokeRequired)
				{
					this.mFormControl.BeginInvoke(new EventHandler(delegate(object a, EventArgs b)
                    {
                        onPostExecute(ret);
                    }),null);
				}
				else
				{
					this.onPostExecute(ret);
				}
			}
		}
	}

public class AsyncTask<TParam, TProgress, TResult> : AbstractAsyncTask<TParam, TProgress, TResult>
	{
	    public delegate void onPreExecuteHandler(AsyncTask<TParam, TProgress, TResult> task);

		public delegate void onPostExecuteHandler(AsyncTask<TParam, TProgress, TResult> task, TResult result);

		public delegate void onProgressUpdateHandler(AsyncTask<TParam, TProgress, TResult> task, TProgress value);

		public delegate TResult doInBackgroundHandler(AsyncTask<TParam, TProgress, TResult> task, TParam value);

		public event onPreExecuteHandler PreExecute;

		public event onPostExecuteHandler PostExecute;

		public event onProgressUpdateHandler ProgressUpdate;

		public event doInBackgroundHandler BackgroundDoing;

		public AsyncTask(ISynchronizeInvoke control, string name, TParam param)
            : base(control, name, param)
		{
		}

		protected override void onPreExecute()
		{
			if (this.PreExecute != null)
			{
				this.PreExecute(this);
			}
		}

		protected override void onPostExecute(TResult result)
		{
			if (this.PostExecute != null)
			{
				this.PostExecute(this, result);
			}
		}

		protected override void onProgressUpdate(TProgress value)
		{
			if (this.ProgressUpdate != null)
			{
				this.ProgressUpdate(this, value);
			}
		}

		protected override TResult doInBackground(TParam value)
		{
			if (this.BackgroundDoing == null)
			{
				throw new ArgumentNullException("doInBackgroundHandler can't be null");
			}
			return this.BackgroundDoing(this, value);
		}
	}
}

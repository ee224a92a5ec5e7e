namespace Com.Google.Android.Gms.Common.Api
{
    /// <summary>
    /// Generic result callback; the constraint guarantees onResult's argument offers getStatus.
    /// </summary>
    public interface ResultCallback<R> where R : Result
    {
        void onResult(R result);
    }
}

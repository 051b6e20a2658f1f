// Stand-in for the OS store-review dialog (NativeReviewRequest): no dialog here; the request is logged.
using UnityEngine;

namespace AlreNor.Services.MetaGame.Rating
{
    public static class NativeReviewRequest
    {
        public static void RequestReview()
        {
            Debug.Log("NativeReviewRequest: store review dialog requested");
        }
    }
}

/*
 * Enumerates the two supported request methods: Get and Post.
 */
namespace com.albedex.velmevex.HTTP
{
    public enum RestServiceRequestMethod
    {
        Get,
        Post
    }
}

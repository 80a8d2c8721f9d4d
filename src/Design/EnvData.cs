/*
 * Names the skybox and ground assets of an environment, together with the environment's own name.
 */
namespace SolraDor.Design
{
    public class EnvData
    {
        public string skyboxAssetName;
        public string groundAssetName;
        public string envName;
    }
}

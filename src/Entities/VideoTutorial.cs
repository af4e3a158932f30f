/*
 * Plain data holder for one video entry: product, area and detail ids next to their names, a link,
 * a state id, a deleted flag and a raw settings string.
 */
namespace com.albedex.velmevex.Entities
{
    public class VideoTutorial
    {
        public int ID { get; set; }
        public string Nome { get; set; }
        public string Descrizione { get; set; }
        public int ProductId { get; set; }
        public int AreaId { get; set; }
        public string Area { get; set; }
        public int AreaDettaglioId { get; set; }
        public string Dettaglio { get; set; }
        public string Link { get; set; }
        public int StatoId { get; set; }
        public bool IsDeleted { get; set; }
        public string VideoSettingsDB { get; set; }
    }
}

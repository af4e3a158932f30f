namespace com.albedex.velmevex.Entities {
    /// <summary>
    /// Up to four dishes shown side by side on one page of the today's-menu carousel. Empty slots
    /// stay null and their tiles are hidden.
    /// </summary>
    public class DishItemGroup {
        public DishItem Dish0 { get; set; }
        public DishItem Dish1 { get; set; }
        public DishItem Dish2 { get; set; }
        public DishItem Dish3 { get; set; }

        public string ImageURI0 => Dish0?.ImageURI;
        public string ImageURI1 => Dish1?.ImageURI;
        public string ImageURI2 => Dish2?.ImageURI;
        public string ImageURI3 => Dish3?.ImageURI;

        public bool ImageURI0Visible => Dish0 != null;
        public bool ImageURI1Visible => Dish1 != null;
        public bool ImageURI2Visible => Dish2 != null;
        public bool ImageURI3Visible => Dish3 != null;
    }
}

namespace JaltaVia.mfpif {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum JobPaperType {
        
        /// <remarks/>
        AUTO,
        
        /// <remarks/>
        PLAIN,
        
        /// <remarks/>
        LETTERHEAD,
        
        /// <remarks/>
        PUNCHED,
        
        /// <remarks/>
        RECYCLED,
        
        /// <remarks/>
        PRINTED,
        
        /// <remarks/>
        COLOR,
        
        /// <remarks/>
        BOND,
        
        /// <remarks/>
        LABEL,
        
        /// <remarks/>
        OHP,
        
        /// <remarks/>
        POSTCARD,
        
        /// <remarks/>
        ENVELOPE,
        
        /// <remarks/>
        TAB,
        
        /// <remarks/>
        THIN,
        
        /// <remarks/>
        USER1,
        
        /// <remarks/>
        USER2,
        
        /// <remarks/>
        USER3,
        
        /// <remarks/>
        USER4,
        
        /// <remarks/>
        USER5,
        
        /// <remarks/>
        USER6,
        
        /// <remarks/>
        USER7,
        
        /// <remarks/>
        USER8,
        
        /// <remarks/>
        USER9,
        
        /// <remarks/>
        USER10,
        
        /// <remarks/>
        HEAVY,
        
        /// <remarks/>
        HEAVY2,
        
        /// <remarks/>
        HEAVY3,
        
        /// <remarks/>
        HEAVY4,
        
        /// <remarks/>
        GLOSSY,
        
        /// <remarks/>
        IGNORE,
        
        /// <remarks/>
        UNKNOWN,
        
        /// <remarks/>
        PLAIN2,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum JobResult {
        
        /// <remarks/>
        FINISHED,
        
        /// <remarks/>
        ERROR,
        
        /// <remarks/>
        CANCELED,
        
        /// <remarks/>
        DELETED,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum RequestType {
        
        /// <remarks/>
        powersave,
        
        /// <remarks/>
        reboot,
        
        /// <remarks/>
        wakeup,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum ResultCode {
        
        /// <remarks/>
        ok,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("unsupported-operation")]
        unsupportedoperation,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("operation-not-available")]
        operationnotavailable,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("unsupported-attributes")]
        unsupportedattributes,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("unsupported-attribute-value")]
        unsupportedattributevalue,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("conflicting-attributes")]
        conflictingattributes,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("unknown-id")]
        unknownid,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("access-right-violation")]
        accessrightviolation,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("storage-full")]
        storagefull,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("unknown-error")]
        unknownerror,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum SpecialFunction {
        
        /// <remarks/>
        MARGIN_SHIFT,
        
        /// <remarks/>
        EDGE_ERASE,
        
        /// <remarks/>
        DUAL_PAGE_COPY,
        
        /// <remarks/>
        PAMPHLET_COPY,
        
        /// <remarks/>
        JOB_BUILD,
        
        /// <remarks/>
        TANDEM_COPY,
        
        /// <remarks/>
        COVERS_INSERTS,
        
        /// <remarks/>
        TRANSPARENCY_INSERTS,
        
        /// <remarks/>
        MULTI_SHOT,
        
        /// <remarks/>
        BOOK_COPY,
        
        /// <remarks/>
        TAB_COPY,
        
        /// <remarks/>
        MIRROR_IMAGE,
        
        /// <remarks/>
        BW_REVERSE_IMAGE,
        
        /// <remarks/>
        CARD_SHOT,
        
        /// <remarks/>
        CENTER_ERASE,
        
        /// <remarks/>
        EDGE_CENTER_ERASE,
        
        /// <remarks/>
        DUAL_PAGE,
        
        /// <remarks/>
        TIMER,
        
        /// <remarks/>
        FAX_OWNNUMBER,
        
        /// <remarks/>
        IFAX_OWNNUMBER,
        
        /// <remarks/>
        POLLING,
        
        /// <remarks/>
        CARBON,
        
        /// <remarks/>
        PRT_MENU,
        
        /// <remarks/>
        PHOTO_REPEAT,
        
        /// <remarks/>
        MULTI_ZOOM,
        
        /// <remarks/>
        A3WIDE_COPY,
        
        /// <remarks/>
        IMAGE_CENTERING,
        
        /// <remarks/>
        RANDOM_ORG,
        
        /// <remarks/>
        THIN_ORG,
        
        /// <remarks/>
        PROOF_COPY_TEST,
        
        /// <remarks/>
        PROOF_COPY,
        
        /// <remarks/>
        MIXED_ORG,
        
        /// <remarks/>
        PRT_MENU_DATE,
        
        /// <remarks/>
        PRT_MENU_STAMP,
        
        /// <remarks/>
        PRT_MENU_PAGE,
        
        /// <remarks/>
        PRT_MENU_TEXT,
        
        /// <remarks/>
        PRT_MENU_WATERMARK,
        
        /// <remarks/>
        STAMP,
        
        /// <remarks/>
        SENDER_SELECT,
        
        /// <remarks/>
        TRANSACTION_REPORT,
        
        /// <remarks/>
        SUPRESS_BACKGROUND,
        
        /// <remarks/>
        RGB_ADJUST,
        
        /// <remarks/>
        SHARPNESS,
        
        /// <remarks/>
        COLOR_BALANCE,
        
        /// <remarks/>
        BRIGHTNESS,
        
        /// <remarks/>
        INTENSITY,
        
        /// <remarks/>
        ANTI_COPY,
        
        /// <remarks/>
        CPT,
        
        /// <remarks/>
        MULTI_2UP,
        
        /// <remarks/>
        MULTI_4UP,
        
        /// <remarks/>
        MULTI_6UP,
        
        /// <remarks/>
        MULTI_8UP,
        
        /// <remarks/>
        MULTI_9UP,
        
        /// <remarks/>
        MULTI_16UP,
        
        /// <remarks/>
        POSTER_PRINT,
        
        /// <remarks/>
        OVERLAYS,
        
        /// <remarks/>
        WATERMARK,
        
        /// <remarks/>
        IMAGE_STAMP,
        
        /// <remarks/>
        ORIGINAL_COUNT,
        
        /// <remarks/>
        BOOK_DIVISION,
        
        /// <remarks/>
        MANUAL_COM,
        
        /// <remarks/>
        CHAPTER_INSERTS,
        
        /// <remarks/>
        ERASED_SIDE_UP,
        
        /// <remarks/>
        ERASED_SIDE_DOWN,
        
        /// <remarks/>
        ERASED_SIDE_LEFT,
        
        /// <remarks/>
        ERASED_SIDE_RIGHT,
        
        /// <remarks/>
        PRT_PATTERN_LAYOUT,
        
        /// <remarks/>
        PRT_PATTERN_ZOOMUP,
        
        /// <remarks/>
        PRT_PATTERN_INDEX,
        
        /// <remarks/>
        PRT_PATTERN_POSTER,
        
        /// <remarks/>
        COLLECTIVE_COPY,
        
        /// <remarks/>
        POSTER_MAKING,
        
        /// <remarks/>
        CVS_EDGE_ERASE,
        
        /// <remarks/>
        CVS_PHOTO_REPEAT,
        
        /// <remarks/>
        CARD_COPY,
        
        /// <remarks/>
        FOLD,
        
        /// <remarks/>
        BIZCARD_SCAN,
        
        /// <remarks/>
        BLANK_PAGE_SKIP,
        
        /// <remarks/>
        JOB_BUILD_CHG,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "2.0.50727.3082")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum TransferType {
        
        /// <remarks/>
        NONE,
        
        /// <remarks/>
        SINGLE_SEND,
        
        /// <remarks/>
        FORWARD_TO_ADMIN,
        
        /// <remarks/>
        AUTO_FORWARD_TO_EMAIL,
        
        /// <remarks/>
        POLLING_MEMORY_SEND,
        
        /// <remarks/>
        RELAY_BROADCAST_SEND,
        
        /// <remarks/>
        MANUAL_FORWARD,
        
        /// <remarks/>
        AUTO_FORWARD,
        
        /// <remarks/>
        FAX_SERVICE_SEND,
        
        /// <remarks/>
        GIFT_CENTER_SEND,
    }
}

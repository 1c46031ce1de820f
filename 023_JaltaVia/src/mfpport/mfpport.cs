namespace JaltaVia.mfpport {
    using System.Xml.Serialization;
    using System;
    using System.Web.Services.Protocols;
    using System.Web.Services;
    
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum ColorType {
        
        /// <remarks/>
        mono,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("full-color")]
        fullcolor,
        
        /// <remarks/>
        auto,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("single-color")]
        singlecolor,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("two-color")]
        twocolor,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum JobSettings {
        
        /// <remarks/>
        unlimited,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("copy-single")]
        copysingle,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("copy-two")]
        copytwo,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("copy-color")]
        copycolor,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("copy-bw")]
        copybw,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("copy-function")]
        copyfunction,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-hold")]
        printhold,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-color")]
        printcolor,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-bw")]
        printbw,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-ftp")]
        printftp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-usb")]
        printusb,
        
        /// <remarks/>
        addressbook1,
        
        /// <remarks/>
        addressbook2,
        
        /// <remarks/>
        addressbook3,
        
        /// <remarks/>
        addressbook4,
        
        /// <remarks/>
        addressbook5,
        
        /// <remarks/>
        addressbook6,
        
        /// <remarks/>
        addressbook7,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("addr-fax")]
        addrfax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("addr-ifax")]
        addrifax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("addr-smb")]
        addrsmb,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("addr-email")]
        addremail,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("input-fax")]
        inputfax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("input-ifax")]
        inputifax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("input-smb")]
        inputsmb,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("input-email")]
        inputemail,
        
        /// <remarks/>
        pcfax,
        
        /// <remarks/>
        fax,
        
        /// <remarks/>
        fax2,
        
        /// <remarks/>
        pcifax,
        
        /// <remarks/>
        ifax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("remote-scan")]
        remotescan,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("scan-usb")]
        scanusb,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("scan-smb")]
        scansmb,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("scan-desktop")]
        scandesktop,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("scan-ftp")]
        scanftp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("scan-email")]
        scanemail,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("imagesend-function")]
        imagesendfunction,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("imagesend-color")]
        imagesendcolor,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-save-temp")]
        dfprintsavetemp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-save-share")]
        dfprintsaveshare,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-save-conf")]
        dfprintsaveconf,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-hdd-temp")]
        dfscanhddtemp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-hdd-share")]
        dfscanhddshare,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-hdd-conf")]
        dfscanhddconf,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-save-temp")]
        dfscansavetemp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-save-share")]
        dfscansaveshare,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-save-conf")]
        dfscansaveconf,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-copy-save-temp")]
        dfcopysavetemp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-copy-save-share")]
        dfcopysaveshare,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-copy-save-conf")]
        dfcopysaveconf,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-single")]
        dfprintsingle,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-two")]
        dfprinttwo,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-color")]
        dfprintcolor,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-bw")]
        dfprintbw,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-print-function")]
        dfprintfunction,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-save-single")]
        dfscansavesingle,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-save-two")]
        dfscansavetwo,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-save-color")]
        dfscansavecolor,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-save-bw")]
        dfscansavebw,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-scan-function")]
        dfscanfunction,
        
        /// <remarks/>
        simplex,
        
        /// <remarks/>
        duplex,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app1")]
        osaapp1,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app2")]
        osaapp2,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app3")]
        osaapp3,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app4")]
        osaapp4,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app5")]
        osaapp5,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app6")]
        osaapp6,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app7")]
        osaapp7,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("osa-app8")]
        osaapp8,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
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
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.0.30319.1")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="urn:schemas-sharp-jp:service:mfp-1-1")]
    public enum SystemSettings {
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("save-call")]
        savecall,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("product-key")]
        productkey,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("change-password")]
        changepassword,
        
        /// <remarks/>
        fss,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("inhibit-set")]
        inhibitset,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("security-set")]
        securityset,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-report")]
        printreport,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("document-filing")]
        documentfiling,
        
        /// <remarks/>
        fax,
        
        /// <remarks/>
        ifax,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("fax-scan")]
        faxscan,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("fax-operation")]
        faxoperation,
        
        /// <remarks/>
        print,
        
        /// <remarks/>
        network,
        
        /// <remarks/>
        copy,
        
        /// <remarks/>
        device,
        
        /// <remarks/>
        operation,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("energy-saving")]
        energysaving,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("user-manager")]
        usermanager,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("usb-device")]
        usbdevice,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("df-folder")]
        dffolder,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-escp")]
        printescp,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-ps")]
        printps,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-spdl")]
        printspdl,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("print-default")]
        printdefault,
        
        /// <remarks/>
        transfer,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("address-entry")]
        addressentry,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("bypass-tray")]
        bypasstray,
        
        /// <remarks/>
        tray,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("setting-list")]
        settinglist,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("keyboard-change")]
        keyboardchange,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("date-time")]
        datetime,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("panel-contrast")]
        panelcontrast,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("page-limit")]
        pagelimit,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("job-program")]
        jobprogram,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("custom-link")]
        customlink,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("storage-backup")]
        storagebackup,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("port-filter")]
        portfilter,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("job-log")]
        joblog,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("email-status")]
        emailstatus,
        
        /// <remarks/>
        sentence,
        
        /// <remarks/>
        application,
        
        /// <remarks/>
        information,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("device-display")]
        devicedisplay,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("device-reset")]
        devicereset,
        
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("manual-download")]
        manualdownload,
        
        /// <remarks/>
        osa,
    }
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioCompositeAllCompletedEventHandler(object sender, vioCompositeAllCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioCompositeDeleteCompletedEventHandler(object sender, vioCompositeDeleteCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioCompositeGetCompletedEventHandler(object sender, vioCompositeGetCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioCompositeNewIdCompletedEventHandler(object sender, vioCompositeNewIdCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioCompositeNumCompletedEventHandler(object sender, vioCompositeNumCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioCompositeSetCompletedEventHandler(object sender, vioCompositeSetCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioGetValueCompletedEventHandler(object sender, vioGetValueCompletedEventArgs e);
    
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Web.Services", "4.0.30319.1")]
    public delegate void vioSetValueCompletedEventHandler(object sender, vioSetValueCompletedEventArgs e);
}

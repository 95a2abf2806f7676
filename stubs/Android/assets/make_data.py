#!/usr/bin/env python3
"""Makes Data.zip, the app's first data that InitializeResource asks the Java side to unpack:
the first database Data/Database/data.db3 with its empty table downloadfiles, and the empty
folders Data/Datasets, Data/Downloads and Data/PreSets. Run it here to make the asset again."""
import os, sqlite3, tempfile, zipfile

here = os.path.dirname(os.path.abspath(__file__))
with tempfile.TemporaryDirectory() as tmp:
    db = os.path.join(tmp, "data.db3")
    con = sqlite3.connect(db)
    con.execute("create table downloadfiles (fname text, version integer, dsname text, ar_name text,"
                " isfinished integer default 0, isdeleted integer default 0)")
    con.commit()
    con.close()
    with zipfile.ZipFile(os.path.join(here, "Data.zip"), "w", zipfile.ZIP_DEFLATED) as z:
        for folder in ["Data/", "Data/Database/", "Data/Datasets/", "Data/Downloads/", "Data/PreSets/"]:
            z.writestr(zipfile.ZipInfo(folder), "")
        z.write(db, "Data/Database/data.db3")

#!/usr/bin/env bash
# Installs the Debian packages the program and its tests use when absent: PostgreSQL 15, a font with
# Arabic glyphs for the PDFs (AppSettings:pdf_font), poppler-utils (pdftotext, read by the tests).
set -euo pipefail
need=()
[ -x /usr/lib/postgresql/15/bin/pg_ctl ] || need+=(postgresql-15)
[ -f /usr/share/fonts/truetype/dejavu/DejaVuSans.ttf ] || need+=(fonts-dejavu-core)
command -v pdftotext >/dev/null || need+=(poppler-utils)
if [ ${#need[@]} -gt 0 ]; then
  apt-get update -qq && DEBIAN_FRONTEND=noninteractive apt-get install -y -qq "${need[@]}" >/dev/null
fi
